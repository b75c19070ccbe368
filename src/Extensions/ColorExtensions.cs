/*
 * Converts a Forms color to a System.Drawing color through Xamarin.Forms' implicit conversion.
 */
namespace IPatient.Extensions
{
    public static class ColorExtensions
    {
        public static System.Drawing.Color ToSystemDrawingColor(this Xamarin.Forms.Color color)
        {
            return color;
        }
    }
}
