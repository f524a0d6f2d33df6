/*
 * Labels an HTML element by name under the Tags.HTMLElement tag kind.
 */
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML
{
    class ElementLabel : Label
    {
        public ElementLabel(string name) : base(Tags.HTMLElement, name){}
    }
}
