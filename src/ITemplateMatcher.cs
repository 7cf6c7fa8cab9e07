using System.Drawing;

namespace PHash
{
    /// <summary>
    /// When the caller omits the threshold, 0.9 applies. How the score between 0.0 and 1.0 is
    /// computed is left to each implementation.
    /// </summary>
    public interface ITemplateMatcher
    {
        /// <summary>
        /// Получить вероятность того, что шаблон совпадает с изображением
        /// </summary>
        /// <param name="source">Исходное изображение</param>
        /// <param name="template">Шаблон</param>
        /// <param name="threshold">Пороговое значение. Если достигнуто, то поиск больше не выполняется</param>
        /// <returns>Возвращает значение от 0.0 до 1.0, указывающее на то, что шаблон совпадает с изображением</returns>
        float IsMatch(Bitmap source, Bitmap template, float threshold = 0.9f);
    }
}
