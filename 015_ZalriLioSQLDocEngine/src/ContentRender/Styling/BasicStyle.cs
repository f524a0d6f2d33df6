/*
 * Rebuild pass that separates breadcrumb entries and hands script content on unchanged, with both
 * handlers registered by tag in the constructor.
 */
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ContentRender.Transform;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Styling
{
    class BasicStyle : ContentRebuilder
    {
        public BasicStyle()
        {
            OnTag(Regions.BreadCrumbs, DoBreadCrumbs);
            OnTag(Tags.Script, Ignore);
        }

        private void DoBreadCrumbs(Content content)
        {
            Begin(Regions.BreadCrumbs);

            bool first = true;
            foreach (Content child in content.Children)
            {
                if (!first)
                {
                    // Put before every entry but the first, so crumbs A, B and C read A > B > C.
                    AddRun(" > ");
                }

                Rebuild(child);
                first = false;
            }
            End();
        }

        private void Ignore(Content content)
        {
            // The node goes to Add whole; Rebuild is not called on it.
            Add(content);
        }
    }
}
