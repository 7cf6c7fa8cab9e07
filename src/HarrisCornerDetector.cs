/*
 * Computes a Harris response for each interior pixel from 3x3 sums of gradient products, then
 * keeps points that exceed 1% of the highest response and are also local maxima.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace PHash
{
    /// <summary>
    /// Finds corners, in scan order, where the Harris response peaks among its 3x3 neighbours.
    /// </summary>
    public class HarrisCornerDetector : ICornerDetector
    {
        public IList<Point> GetCorners(Bitmap bitmap)
        {
            float[,] gray = GrayImage.Read(bitmap);
            int height = gray.GetLength(0), width = gray.GetLength(1);
            var response = new double[height, width];
            double largest = 0;
            // The loop starts two pixels in because the window and the central differences each
            // reach one pixel further, so border responses stay 0.
            for (int y = 2; y < height - 2; y++)
            {
                for (int x = 2; x < width - 2; x++)
                {
                    double xx = 0, yy = 0, xy = 0;
                    for (int n = 0; n < 9; n++)
                    {
                        int v = y + n / 3 - 1, u = x + n % 3 - 1;
                        double ix = (gray[v, u + 1] - gray[v, u - 1]) / 2, iy = (gray[v + 1, u] - gray[v - 1, u]) / 2;
                        xx += ix * ix;
                        yy += iy * iy;
                        xy += ix * iy;
                    }

                    // This is det minus 0.04 times trace squared of the summed structure tensor,
                    // which is large only when the gradient is strong in both directions.
                    response[y, x] = xx * yy - xy * xy - 0.04 * (xx + yy) * (xx + yy);
                    largest = Math.Max(largest, response[y, x]);
                }
            }

            var corners = new List<Point>();
            for (int y = 2; y < height - 2; y++)
            {
                for (int x = 2; x < width - 2; x++)
                {
                    // largest starts at 0, so a flat image gives no corners. Neighbours before
                    // this point in scan order (n < 4) must be strictly lower and later ones no
                    // higher, so when neighbours tie only the earliest is kept.
                    if (response[y, x] > largest / 100 && Enumerable.Range(0, 9).All(n =>
                        response[y + n / 3 - 1, x + n % 3 - 1].CompareTo(response[y, x]) < (n < 4 ? 0 : 1)))
                    {
                        corners.Add(new Point(x, y));
                    }
                }
            }

            return corners;
        }
    }
}
