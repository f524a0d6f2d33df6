// Stand-in for Aspose.Words.Drawing (a paid library, not used here): the inline picture shape
// that SQL Doc's Word producer inserts and scales, with its size in points.

namespace Aspose.Words.Drawing
{
    public abstract class ShapeBase
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class Shape : ShapeBase
    {
        internal Shape(byte[] imageBytes, double width, double height)
        {
            m_ImageBytes = imageBytes;
            Width = width;
            Height = height;
        }

        private readonly byte[] m_ImageBytes;
    }
}
