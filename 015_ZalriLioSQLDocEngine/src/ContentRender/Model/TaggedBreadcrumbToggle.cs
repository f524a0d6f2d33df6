/*
 * Option editor tag switching breadcrumbs at a Uri; the flag is kept as Included and, as text, as
 * the Value that equality compares.
 */
using System;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
    class TaggedBreadcrumbToggle : TaggedOptionBase
    {
        public TaggedBreadcrumbToggle(Uri uri, bool included)
            : base(uri, included.ToString())
        {
            Included = included;
        }

        public override Tag Tag => Tags.BreadcrumbToggle;

        public bool Included { get; }
    }
}
