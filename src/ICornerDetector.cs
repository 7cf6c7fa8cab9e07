using System.Collections.Generic;
using System.Drawing;

namespace PHash
{
    /// <summary>
    /// The order of the returned points is left to each implementation.
    /// </summary>
    public interface ICornerDetector
    {
        /// <summary>
        /// Найти углы
        /// </summary>
        /// <param name="bitmap">Исходное изображение</param>
        /// <returns>Возвращает найденные углы</returns>
        IList<Point> GetCorners(Bitmap bitmap);
    }
}
