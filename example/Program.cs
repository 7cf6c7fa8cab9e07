/*
 * Hashes every given image, prints each hash in hex with its Hamming distance to the first, lists
 * the two nearest others, then prints the first image's corners and the second's template score
 * within it.
 */
using System;
using System.Drawing;
using System.Linq;
using PHash;

if (args.Length < 2)
{
    Console.WriteLine("usage: Example IMAGE TEMPLATE [IMAGE...]");
    return;
}

var images = args.Select(path => new Bitmap(path)).ToList();
var hashes = images.Select(new DctPerceptualHash().Create).ToList();
for (int i = 0; i < args.Length; i++)
{
    Console.WriteLine($"{args[i]} {hashes[i]:x16} {PerceptualHash.HammingDistance(hashes[0], hashes[i])}");
}

// Indexes count within the list after the first hash, so 0 stands for args[1].
foreach (var result in PerceptualHash.FindNBest(2, hashes[0], hashes.Skip(1).ToList()))
{
    Console.WriteLine($"nearest {result.Index} {result.Distance}");
}

Console.WriteLine("corners " + string.Join(" ", new HarrisCornerDetector().GetCorners(images[0])));
Console.WriteLine("match " + new TemplateMatcher().IsMatch(images[0], images[1]));
