/*
 * Computes 64-bit perceptual image hashes and compares them by how many bits differ. Subclasses
 * supply the hash of locked pixel data, and the Bitmap overload locks the whole image read-only in
 * its own pixel format before delegating. FindBest and FindNBest scan a list of stored hashes for
 * those nearest to a query hash.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace PHash
{
    public interface IPerceptualHash
    {
        ulong Create(Bitmap image);
        ulong Create(BitmapData image);
    }

    public abstract class PerceptualHash : IPerceptualHash
    {
        public abstract ulong Create(BitmapData image);

        /// <summary>
        /// Counts the differing bits with a parallel popcount: bits are summed in pairs, then
        /// nibbles, then bytes, and the multiply gathers all byte sums into the top byte. For
        /// example, 0b1011 against 0b0001 gives 0b1010, so the distance is 2.
        /// </summary>
        public static int HammingDistance(ulong hash1, ulong hash2)
        {
            ulong diff = hash1 ^ hash2;
            diff = diff - ((diff >> 1) & 0x5555555555555555UL);
            diff = (diff & 0x3333333333333333UL) + ((diff >> 2) & 0x3333333333333333UL);
            diff = ((diff + (diff >> 4)) & 0x0f0f0f0f0f0f0f0fUL);
            return (int)((diff * 0x0101010101010101UL) >> 56);
        }

        public class CompareResult
        {
            public CompareResult(int index, int distance)
            {
                Index = index;
                Distance = distance;
            }

            public int Index { get; protected set; }
            public int Distance { get; protected set; }
        }

        public static CompareResult FindBest(ulong hash, IList<ulong> set)
        {
            int index = -1;

            // Starting at 64 with a strict comparison means an empty list yields index -1 and
            // distance 64. A hash differing in all 64 bits is never chosen, and ties keep the
            // earliest index.
            int best = 64;
            for (int i = 0; i < set.Count; i++)
            {
                int distance = HammingDistance(hash, set[i]);
                if (distance < best)
                {
                    best = distance;
                    index = i;
                }
            }

            return new CompareResult(index, best);
        }

        public static IEnumerable<CompareResult> FindNBest(int n, ulong hash, IList<ulong> set)
        {
            if (n == 1)
            {
                return new List<CompareResult> { FindBest(hash, set) };
            }

            // Parallel lists, sorted ascending by distance, hold the n best matches; unfilled
            // slots stay at (-1, 64), and n of zero returns an empty list.
            var best = new List<int>();
            var index = new List<int>();
            int i, j, d, k;

            for (i = 0; i < n; i++)
            {
                best.Add(64);
                index.Add(-1);
            }

            for (i = 0; i < set.Count; i++)
            {
                d = HammingDistance(hash, set[i]);
                for (j = 0; j < best.Count; j++)
                {
                    // Each new distance goes into the first slot it beats, shifting later slots
                    // down and dropping the last. With n=2 and distances 5, 3, 5, the result is
                    // (1,3), (0,5).
                    if (d < best[j])
                    {
                        for (k = n - 1; k > j; k--)
                        {
                            best[k] = best[k - 1];
                            index[k] = index[k - 1];
                        }

                        best[j] = d;
                        index[j] = i;

                        break;
                    }
                }
            }

            var result = new List<CompareResult>();
            for (i = 0; i < n; i++)
            {
                result.Add(new CompareResult(index[i], best[i]));
            }

            return result;
        }

        public virtual ulong Create(Bitmap image)
        {
            BitmapData data = image.LockBits(new Rectangle(0, 0,
                                             image.Width, image.Height),
                                             ImageLockMode.ReadOnly,
                                             image.PixelFormat);

            // The finally block unlocks the bitmap even when the subclass hash throws.
            try
            {
                return Create(data);
            }
            finally
            {
                image.UnlockBits(data);
            }
        }
    }
}
