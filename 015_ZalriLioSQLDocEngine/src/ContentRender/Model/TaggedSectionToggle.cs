/*
 * Creates the checkbox tag that switches a document section on or off at a given Uri, reading
 * project options through the render context. The constructor is private, so GetSectionToggle is
 * the only way to build one: it collects the section's state and wraps the tag in a childless
 * content node. Equality comes from TaggedOptionBase, so only tag, Uri and the string form of
 * Included are compared.
 */
using System;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
    class TaggedSectionToggle : TaggedOptionBase
    {
        private TaggedSectionToggle(Uri uri, bool? selected, bool inherited, Project.OptionLevel? optionLevelOfInherited, bool valueOfInherited, bool addLabel = true, string sectionGroup = null, bool isParent = false, bool addInheritanceIcon = true)
            : base(uri, selected.ToString())
        {
            Included = selected;
            Inherited = inherited;
            OptionLevelOfInherited = optionLevelOfInherited;
            ValueOfInherited = valueOfInherited;
            AddLabel = addLabel;
            SectionGroup = sectionGroup;
            IsParent = isParent;
            AddInheritanceIcon = addInheritanceIcon;
        }

        public override Tag Tag => Tags.SectionToggle;

        public bool? Included { get; }
        public bool Inherited { get; }
        public Project.OptionLevel? OptionLevelOfInherited { get; }
        public bool AddLabel { get; }
        public bool ValueOfInherited { get; }
        public string SectionGroup { get; }
        public bool IsParent { get; }
        public bool AddInheritanceIcon { get; }

        public static Content GetSectionToggle(RenderContext renderContext, Uri uriForSection, bool addLabel = true, string sectionGroup = null, bool isParent = false, bool addInheritanceIcon = true)
        {
            bool? value = renderContext.Project.Options.GetInclusionValue(uriForSection);
            // An overridden option is shown as undetermined: Included becomes null whatever the
            // effective value.
            if (renderContext.Project.Options.IsOverridden(uriForSection))
            {
                value = null;
            }

            // True when the Uri carries no value of its own, so the shown state comes from a more
            // general option, whose level and value are read next.
            var inherited = renderContext.Project.Options.GetInclusionValueWithoutInheritance(uriForSection) == null;
            var optionLevelOfInherited = renderContext.Project.Options.GetLevelOfMoreGeneralOption(uriForSection);
            var valueOfInherited = renderContext.Project.Options.GetValueOfMoreGeneralOption(uriForSection);
            return Content.New(new TaggedSectionToggle(uriForSection, value, inherited, optionLevelOfInherited, valueOfInherited, addLabel, sectionGroup, isParent, addInheritanceIcon));
        }

        /// <summary>
        /// Only the Uri is printed, not the selected state.
        /// </summary>
        public override string ToString()
        {
            return $"TaggedSectionToggle({Uri})";
        }
    }
}
