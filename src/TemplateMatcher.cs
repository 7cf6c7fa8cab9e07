/*
 * Slides the template over every placement that fits inside the source and returns the best score.
 * It stops as soon as a score reaches the threshold, so the result may not be the maximum.
 */
using System;
using System.Drawing;
using System.Linq;

namespace PHash
{
    /// <summary>
    /// Scores each place of the template, in scan order, by 1 - mean absolute gray difference / 255.
    /// </summary>
    public class TemplateMatcher : ITemplateMatcher
    {
        public float IsMatch(Bitmap source, Bitmap template, float threshold = 0.9f)
        {
            float[,] image = GrayImage.Read(source), part = GrayImage.Read(template);
            int height = part.GetLength(0), width = part.GetLength(1);
            float best = 0;
            for (int top = 0; top + height <= image.GetLength(0) && best < threshold; top++)
            {
                for (int left = 0; left + width <= image.GetLength(1) && best < threshold; left++)
                {
                    // For example, a 40x30 template with a total difference of 30600 scores 1 -
                    // 30600/306000 = 0.9. A template larger than the source has no placement, so
                    // the method returns 0.
                    best = Math.Max(best, 1 - Enumerable.Range(0, height * width).Sum(i =>
                        Math.Abs(image[top + i / width, left + i % width] - part[i / width, i % width])) / (height * width * 255));
                }
            }

            return best;
        }
    }
}
