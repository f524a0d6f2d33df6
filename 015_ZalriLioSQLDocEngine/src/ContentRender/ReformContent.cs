using System.Collections.Generic;
using System.Linq;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ContentRender.Transform;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender
{
    /// <summary>
    /// Turns the extractors' model of a page into the plain structure every producer renders:
    /// property tables become tables of title and value rows, tables whose rows hold properties
    /// get a header row of the property titles, and each property value is wrapped in its
    /// property's style, or replaced by the style's default value when it has none.
    /// </summary>
    internal class ReformContent : ContentRebuilder
    {
        private readonly RenderContext m_Render;
        private readonly DatabaseObjectNode m_Node;

        public ReformContent(RenderContext render, DatabaseObjectNode node)
        {
            m_Render = render;
            m_Node = node;
            OnTag(Tags.PropertyTable, content => DoPropertyTable(content, Tags.Table, "Property"));
            OnTag(Tags.AttributeTable, content => DoPropertyTable(content, Tags.Table, "Attribute"));
            OnTag(Tags.HeaderlessPropertyTable, content => DoPropertyTable(content, Tags.HeaderlessTable, null));
            OnTag(Tags.Table, content => DoTable(content, true));
            OnTag(Tags.HeaderlessTable, content => DoTable(content, false));
            OnTag(Tags.ProcessedTable, PassThrough);
            OnTag(Tags.Prop, content => Add(StyledValue(content)));
        }

        private void PassThrough(Content content)
        {
            Add(content);
        }

        private void DoPropertyTable(Content content, Tag tableTag, string firstHeading)
        {
            Begin(tableTag);
            if (firstHeading != null)
            {
                AddTag(Tags.HeaderRow, Run(firstHeading), Run("Value"));
            }
            foreach (Content child in content.Children)
            {
                var prop = child.Tag as Prop;
                if (prop == null)
                {
                    Rebuild(child);
                    continue;
                }
                AddTag(Tags.Row, Run(prop.Title), StyledValue(child));
            }
            End(tableTag);
        }

        private void DoTable(Content content, bool withHeader)
        {
            IList<Content> rows = content.Children;
            bool holdsProperties = rows.Any(row => row.Children.Any(cell => cell.Tag is Prop));
            if (!holdsProperties)
            {
                Begin(content.Tagged);
                Rebuild(rows);
                End();
                return;
            }

            Begin(content.Tagged);
            if (withHeader)
            {
                Content first = rows.First(row => row.Children.Any(cell => cell.Tag is Prop));
                Add(Content.New(new TaggedBase(Tags.HeaderRow),
                    first.Children.Select(cell => cell.Tag is Prop ? Run(((Prop)cell.Tag).Title) : Empty()).ToList()));
            }
            foreach (Content row in rows)
            {
                Add(Content.New(row.Tagged, row.Children.Select(cell => cell.Tag is Prop ? StyledValue(cell) : cell).ToList()));
            }
            End();
        }

        /// <summary>
        /// A property with no value shows its style's default value (e.g. "No" for a tick), or
        /// nothing.
        /// </summary>
        private Content StyledValue(Content propContent)
        {
            var prop = (Prop)propContent.Tag;
            IList<Content> value = propContent.Children.Where(child => !child.IsEmpty()).ToList();
            if (value.Count == 0)
            {
                Content defaultValue = prop.DefaultValue;
                if (defaultValue == null)
                {
                    return Empty();
                }
                value = new List<Content> { defaultValue };
            }
            if (prop.Style == null)
            {
                return Single(value);
            }
            return Content.New(new TaggedBase(prop.Style), value);
        }
    }
}
