/*
 * Turns bitmap pixels into a [y, x] float array of gray levels, locking the bitmap only while its
 * raw rows are read.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace PHash
{
    /// <summary>
    /// Gray levels [y, x] of 8 bpp data, or the luma of the B, G, R bytes of 24 or 32 bpp data.
    /// </summary>
    internal static class GrayImage
    {
        public static float[,] Read(Bitmap image)
        {
            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height),
                                             ImageLockMode.ReadOnly, image.PixelFormat);
            // The unlock sits in finally so the bitmap is released even if reading throws.
            try
            {
                return Read(data);
            }
            finally
            {
                image.UnlockBits(data);
            }
        }

        public static float[,] Read(BitmapData data)
        {
            int step = Image.GetPixelFormatSize(data.PixelFormat) / 8;
            var row = new byte[data.Width * step];
            var gray = new float[data.Height, data.Width];
            for (int y = 0; y < data.Height; y++)
            {
                // Rows start Stride bytes apart, which may include padding or be negative, so each
                // row is copied on its own.
                Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                for (int i = 0; i < row.Length; i += step)
                {
                    // Bytes sit in B, G, R order with weights 0.114, 0.587 and 0.299, and step
                    // skips any fourth byte.
                    gray[y, i / step] = step == 1 ? row[i] : 0.114f * row[i] + 0.587f * row[i + 1] + 0.299f * row[i + 2];
                }
            }

            return gray;
        }
    }
}
