/*
 * xUnit tests of the hash helpers, the DCT hash's tolerance to resizing and rotation, Harris
 * corners of a rectangle, and template scoring.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using PHash;
using Xunit;
using static PHash.PerceptualHash;

public class PHashTests
{
    /// <summary>
    /// Builds a 128x96 test picture with a white rectangle and an overlapping gray ellipse.
    /// </summary>
    private static Bitmap Draw()
    {
        var bitmap = new Bitmap(128, 96, PixelFormat.Format24bppRgb);
        using (var graphics = Graphics.FromImage(bitmap))
        {
            graphics.FillRectangle(Brushes.White, 16, 24, 64, 48);
            graphics.FillEllipse(Brushes.Gray, 64, 12, 42, 32);
        }

        return bitmap;
    }

    private static (int, int) Pair(CompareResult result) => (result.Index, result.Distance);

    [Fact]
    public void HammingDistanceCountsDifferingBits()
    {
        Assert.Equal(2, HammingDistance(0b1001, 0));
        Assert.Equal(64, HammingDistance(ulong.MaxValue, 0));
    }

    [Fact]
    public void FindBestAndFindNBestKeepEarliestOfEqualDistances()
    {
        var set = new ulong[] { 7, 2, 1 };
        // The distances to 0 are 3, 1 and 1, so the earlier index 1 wins the tie, and an empty set
        // gives index -1 with distance 64.
        Assert.Equal((1, 1), Pair(FindBest(0, set)));
        Assert.Equal((-1, 64), Pair(FindBest(0, new ulong[0])));
        // When the set has fewer entries than requested, the result is padded with (-1, 64).
        Assert.Equal(new[] { (1, 1), (2, 1), (0, 3), (-1, 64) }, FindNBest(4, 0, set).Select(Pair));
        Assert.Equal(new[] { (1, 1) }, FindNBest(1, 0, set).Select(Pair));
        Assert.Empty(FindNBest(0, 0, set));
    }

    [Fact]
    public void DctHashKeepsResizedCopiesNearAndRotatedOnesFar()
    {
        var hash = new DctPerceptualHash();
        ulong original = hash.Create(Draw());
        var copy = new Bitmap(Draw(), 200, 150);
        Assert.InRange(HammingDistance(original, hash.Create(copy)), 0, 4);
        // A 24x18 shrink loses detail, so its bound is looser than the one for the 200x150 copy.
        Assert.InRange(HammingDistance(original, hash.Create(new Bitmap(copy, 24, 18))), 0, 10);
        copy.RotateFlip(RotateFlipType.Rotate90FlipNone);
        // Rotated to 150x200, the picture's layout changes, so at least 17 bits must differ.
        Assert.InRange(HammingDistance(original, hash.Create(copy)), 17, 64);
    }

    [Fact]
    public void HarrisFindsTheFourCornersOfARectangleAndNoneOnBlank()
    {
        var bitmap = new Bitmap(64, 48, PixelFormat.Format24bppRgb);
        var detector = new HarrisCornerDetector();
        Assert.Empty(detector.GetCorners(bitmap));
        Graphics.FromImage(bitmap).FillRectangle(Brushes.White, 10, 8, 30, 20);
        // The fill covers x from 10 to 39 and y from 8 to 27. The expected order follows the
        // detector's scan order, and each point may be off by 2.
        var expected = new[] { new Point(10, 8), new Point(39, 8), new Point(10, 27), new Point(39, 27) };
        Assert.Equal(expected, detector.GetCorners(bitmap), (a, b) => Math.Abs(a.X - b.X) <= 2 && Math.Abs(a.Y - b.Y) <= 2);
    }

    [Fact]
    public void TemplateMatcherScoresCropsOtherTemplatesAndOversizedOnes()
    {
        var matcher = new TemplateMatcher();
        Bitmap picture = Draw(), crop = picture.Clone(new Rectangle(60, 10, 40, 30), picture.PixelFormat);
        var other = new Bitmap(40, 30);
        Graphics.FromImage(other).Clear(Color.FromArgb(64, 64, 64));
        Assert.Equal(1f, matcher.IsMatch(picture, crop, 1));
        // At the default threshold of 0.9 the search stops at the first placement that scores high
        // enough, which comes before the exact crop at (60, 10).
        Assert.InRange(matcher.IsMatch(picture, crop), 0.9f, 0.99f);
        Assert.InRange(matcher.IsMatch(picture, other), 0f, 0.89f);
        // The whole picture cannot fit inside its own crop, so no placement is scored.
        Assert.Equal(0f, matcher.IsMatch(crop, picture));
    }
}
