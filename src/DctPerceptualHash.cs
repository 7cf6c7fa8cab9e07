/*
 * Hashes a gray image by summing it into a 32x32 block grid, taking 64 DCT terms of that grid and
 * setting one bit per term above their median.
 */
using System;
using System.Drawing.Imaging;

namespace PHash
{
    /// <summary>
    /// Sets bit i where DCT coefficient i of 32x32 equal blocks (frequencies 1 to 8) is above the median.
    /// </summary>
    public class DctPerceptualHash : PerceptualHash
    {
        public override ulong Create(BitmapData image)
        {
            float[,] gray = GrayImage.Read(image);
            // Each side is rounded up to a multiple of 32 (100 rows become 128), so every block
            // gets the same number of samples.
            int height = (gray.GetLength(0) + 31) / 32 * 32, width = (gray.GetLength(1) + 31) / 32 * 32;
            var sum = new double[32, 32];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Each padded cell samples the nearest source pixel. Sums need no averaging,
                    // because only the order of the terms against the median matters.
                    sum[y * 32 / height, x * 32 / width] += gray[y * gray.GetLength(0) / height, x * gray.GetLength(1) / width];
                }
            }

            var coefficients = new double[64];
            for (int i = 0; i < 64; i++)
            {
                for (int y = 0; y < 32; y++)
                {
                    for (int x = 0; x < 32; x++)
                    {
                        // Frequencies run from 1 to 8 in each direction, which skips the
                        // zero-frequency mean term.
                        coefficients[i] += sum[y, x] * Math.Cos((2 * y + 1) * (i / 8 + 1) * Math.PI / 64)
                            * Math.Cos((2 * x + 1) * (i % 8 + 1) * Math.PI / 64);
                    }
                }
            }

            var sorted = (double[])coefficients.Clone();
            Array.Sort(sorted);
            // This is the mean of the two middle values, and terms that tie with it stay 0.
            double median = (sorted[31] + sorted[32]) / 2;
            ulong hash = 0;
            for (int i = 0; i < 64; i++)
            {
                if (coefficients[i] > median)
                {
                    hash |= 1UL << i;
                }
            }

            return hash;
        }
    }
}
