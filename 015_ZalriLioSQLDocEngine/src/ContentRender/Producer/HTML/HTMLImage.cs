/*
 * An image for HTML output that keeps extra attribute name/value strings alongside its name and
 * alt text, and reports the Tags.HTMLImage tag.
 */
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML
{
    class HTMLImage : TaggedImage
    {
        public HTMLImage(string imageName, string altText, params string[] attrs) : base(imageName, altText)
        {
            Attrs = attrs;
        }

        public string[] Attrs { get; private set; }

        public override Tag Tag
        {
            get { return Tags.HTMLImage; }
        }
    }
}
