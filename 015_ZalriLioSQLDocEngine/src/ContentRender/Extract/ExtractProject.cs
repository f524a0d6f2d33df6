using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal class ExtractProject : ExtractStandardNode<ProjectNode>
	{
		/// <summary>
		/// The date format choices are built once, from the culture current when the type is first
		/// initialised, and are reused for every preview.
		/// </summary>
		private static readonly IEnumerable<string> s_DateFormats = GetDateFormats();
		private readonly IProject m_Project;

		public ExtractProject(RenderContext render, ProjectNode node)
			: base(render, node)
		{
			m_Project = node.Project;
		}

		/// <summary>
		/// The page content is what ExtractBody builds, converted by ToContent.
		/// </summary>
		public override Content GetContentRaw()
		{
			ExtractBody();
			return ToContent();
		}

		public override void ExtractBody()
		{
			Begin(Tags.Doc);
			AddTitle();
			AddDescription();
			End(Tags.Doc);
		}

		public override string GetNodeTitle()
		{
			return m_Project.Name;
		}

		public override Content GetDescription()
		{
			// Note this is the description that goes in the first page of documentation
			// it is the 'Description' part of the set project properties dialog
			// and not the Header of Footer text
			if (!IsPreview)
			{
				var description = Run(m_Project.ProjectDescription);
				return Tag(Regions.ProjectDescription, description);
			}
			var editableDescription = EditableProjectText(ProjectOption.Description, m_Project.ProjectDescription, "Project description");
			return Tag(Regions.ProjectDescription, editableDescription);
		}

		/// <summary>
		/// The project page has no property table or summary properties, so this hook and
		/// ExtractSummaryTableProperties add nothing.
		/// </summary>
		public override void ExtractProperties()
		{
		}

        public override void ExtractSummaryTableProperties()
        {
        }

		/// <summary>
		/// The logo region is opened and closed with nothing inside, so it is an empty placeholder
		/// ahead of the description.
		/// </summary>
		protected override void AddDescription()
		{
			Begin(Regions.ProjectContents);
			Begin(Regions.ProjectLogo);
			End();
			Add(GetDescription());
			End();
		}

		protected override Content GetTitleName()
		{
			if (!IsPreview)
			{
				var projectTitle = Tag(Tags.TitleName, Run(m_Project.Name));
				return Tag(Tags.TitleName, projectTitle);

			}
			var editableTitle = EditableProjectText(ProjectOption.Name, m_Project.Name, "Project title");
			var editableTitleTag = Tag(Tags.TitleName, editableTitle);
			var taggedEditableTitle = Tag(Tags.TitleName, editableTitleTag);
			return taggedEditableTitle;
		}
		
        protected override void ExtractBreadCrumbs()
        {
	        if (!IsPreview)
	        {
				base.ExtractBreadCrumbs();
				return;
	        }
	        // In preview the breadcrumbs are replaced by a toggle that shows the project's current
	        // IncludeBreadcrumbs setting and is bound to the HeaderIncludeBreadcrumbs option URI.
	        var breadcrumbToggle = new TaggedBreadcrumbToggle(Render.UriHelper.UriForProjectOption(ProjectOption.HeaderIncludeBreadcrumbs), m_Project.IncludeBreadcrumbs);
	        
	        Add(Tag(Regions.BreadCrumbs, Content.New(breadcrumbToggle)));
        }
		
		protected override Content GetCopyrightText()
		{
			if (!IsPreview)
			{
				return base.GetCopyrightText();
			}
			return EditableProjectText(ProjectOption.CopyrightText, m_Project.Copyright, "Copyright text");
		}

		protected override Content GetDate(ContentBuilder mb)
		{
			if (!IsPreview)
			{
				return base.GetDate(mb);
			}
			// The dropdown offers s_DateFormats and preselects the FooterDateFormat value stored
			// on the project.
			var dateDropdown = new TaggedDateDropdown(Render.UriHelper.UriForProjectOption(ProjectOption.FooterDateFormat), m_Project.GetOptionValue(ProjectOption.FooterDateFormat), s_DateFormats);
			return Content.New(dateDropdown);
		}

		/// <summary>
		/// Collects the current culture's full date-time, long date, month-day and short date
		/// patterns, then appends yyyy/MM/dd only if none of them already equals it. For example,
		/// if ShortDatePattern is yyyy/MM/dd the list keeps four entries; otherwise it has five.
		/// </summary>
		private static IEnumerable<string> GetDateFormats()
		{
			var dtf = CultureInfo.CurrentCulture.DateTimeFormat;
			var commonFormats = new List<string>
				{
					dtf.FullDateTimePattern,
					dtf.LongDatePattern,
					dtf.MonthDayPattern,
					dtf.ShortDatePattern
				};
			const string iso8601_extended = "yyyy/MM/dd";
			if (!commonFormats.Contains(iso8601_extended))
				commonFormats.Add(iso8601_extended);
			return commonFormats;
		}
		
		protected override Content GetHeaderText()
		{
			if (!IsPreview)
			{
				return base.GetHeaderText();
			}
			var editableText = EditableProjectText(ProjectOption.HeaderText, m_Project.HeaderText, "Header text");
			return Tag(Regions.HeaderText, editableText);
		}

		protected override Content GetFooterText()
		{
			if (!IsPreview)
			{
				return base.GetFooterText();
			}
			var editableAuthor = EditableProjectText(ProjectOption.Author, m_Project.Author, "Author");
			return Tag(Tags.Group, editableAuthor);
		}

		private void AddAuthor()
		{
			Begin(Regions.ProjectAuthor);
			AddRun("Author: ");
			if (IsPreview)
				Add(EditableProjectText(ProjectOption.Author, m_Project.Author, "Author"));
			else
				AddRun(m_Project.Author);
			End();
		}

		/// <summary>
		/// Every editable project field goes through here, so the edit target is always the URI of
		/// the given ProjectOption, with defaultText passed on to EditableDescription.
		/// </summary>
		private Content EditableProjectText(ProjectOption projectOption, string text, string defaultText = "")
		{

			return EditableDescription(RenderContext.UriHelper.UriForProjectOption(projectOption), text, defaultText);
		}
	}
}
