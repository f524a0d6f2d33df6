/*
 * Adds HTML helpers to ContentBuilder that copy a shared Element with extra attribute pairs before
 * use, so attributes passed here land on a copy and not on the registered instance.
 */
using ZalriLio.SQLDoc.Engine.ContentRender.Model;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML
{
    class HTMLContentBuilder : ContentBuilder
    {
        public Element ElementTag(Element elt, params string[] attrs)
        {
            return new Element(elt, attrs);
        }

        public Content Element(Element elt, params string[] attrs)
        {
            return Content.New(ElementTag(elt, attrs));
        }

        public void Begin(Element elt)
        {
            base.Begin(elt);
        }

        public void Begin(Element elt, params string[] attrs)
        {
            base.Begin(new Element(elt, attrs));
        }
    }
}
