using System.Collections.Generic;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
    /// <summary>
    /// Row label whose tag is chosen by isHeaderRow: header rows get HeaderRow, others get Row.
    /// </summary>
    class TaggedCollapsingTableRow : TaggedBase
    {
        public TaggedCollapsingTableRow(bool isHeaderRow, IEnumerable<string> controls, IEnumerable<string> isControlledBy, Section section = null)
            : base(isHeaderRow ? Tags.HeaderRow : Tags.Row)
        {
            Controls = controls;
            IsControlledBy = isControlledBy;
            Section = section;
        }

        /// <summary>
        /// Id's stored on the row containing the toggle for the section, to monitor the changes in the checkbox and to collapse/expand the content.
        /// </summary>
        public IEnumerable<string> Controls { get; }
        /// <summary>
        /// Id's stored on the row containing the table content for the section, to collapse/expand that section.
        /// </summary>
        public IEnumerable<string> IsControlledBy { get; }

        /// <summary>
        /// The section this table is associated with (used to generate the anchor name)
        /// </summary>
        public Section Section { get; }
    }
}
