/*
 * Fills a trigger's property list with ANSI nulls, quoted identifiers, encryption, firing mode,
 * modifying actions, firing order and an execute-as owner link, plus an assembly link for CLR
 * triggers. Obsolete with its error flag set to true makes any use of this type a compile-time
 * error. Subclasses must provide ExtendedProperties, and the class adds no extra sections.
 */
using System;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    [Obsolete("Triggers are now documented within their table or view", true)]
    internal abstract class ExtractTrigger : ExtractDatabaseObject, IHasExtendedProperties
	{
		protected Trigger Trigger;

		protected ExtractTrigger(RenderContext render, ObjectNode node) : base(render, node)
		{
			// The cast throws if Item is not a Trigger.
			Trigger = (Trigger)Item;
		}

		public abstract ExtendedProperties ExtendedProperties { get; }

		public override void ExtractProperties()
		{
			string modifications;
			string execution;
			GetExecutionAndModification(out modifications, out execution);
			
			Add(Prop.ANSINulls, Trigger.AnsiNullsOn);
			Add(Prop.QuotedIdentifiers, Trigger.QuotedIdentifierOn);
			Add(Prop.Encrypted, Trigger.Encrypted);
			Add(Prop.Execution, execution);
			Add(Prop.Modifications, modifications);
			Add(Prop.TriggerOrder, GetPosition(Trigger));
			// A trigger with no ExecuteAs gets a null value rather than a link.
			Add(Prop.ExecuteAs, Trigger.ExecuteAs == null ? null : LinkToOwner(Trigger.ExecuteAs.Name));
			
			if (Trigger.CLRObject)
			{
				// The link text has the form assembly.class.method.
				Add(Prop.Assembly,
					LinkToSQLCompareObject(Trigger.Assembly,
										   String.Format("{0}.{1}.{2}", Trigger.Assembly.Name,
														 Trigger.AssemblyClass, Trigger.AssemblyMethod)));
			}
		}

		public override void ExtractExtraSections()
		{
		}

		/// <summary>
		/// Joins the set action flags with a backslash in the order Update, Insert, Delete, and the
		/// firing flags in the order After, Instead Of. For example, Update and Delete with After
		/// gives "Update\Delete" and "After". No action flags gives "No Action", and no firing
		/// flags gives "-". The return value is the number of action flags set.
		/// </summary>
		private int GetExecutionAndModification(out string modifications, out string execution)
		{
			int actionCount = 0;
			modifications = string.Empty;
			execution = string.Empty;
			if (Trigger.Update)
			{
				modifications = "Update";
				actionCount++;
			}
			if (Trigger.Insert)
			{
				if (modifications.Length > 0)
				{
					modifications = modifications + "\\";
				}
				modifications = modifications + "Insert";
				actionCount++;
			}
			if (Trigger.Delete)
			{
				if (modifications.Length > 0)
				{
					modifications = modifications + "\\";
				}
				modifications = modifications + "Delete";
				actionCount++;
			}
			if (string.IsNullOrEmpty(modifications))
			{
				modifications = "No Action";
			}
			if (Trigger.After)
			{
				execution = execution + "After";
			}
			if (Trigger.InsteadOf)
			{
				if (execution.Length > 0)
				{
					execution = execution + "\\";
				}
				execution = execution + "Instead Of";
			}
			if (string.IsNullOrEmpty(execution))
			{
				execution = "-";
			}
			return actionCount;
		}

		/// <summary>
		/// Joins the set order flags with backslashes in a fixed order: the three First flags, then
		/// the three Last flags. For example, FirstInsert and LastUpdate give "First Insert\Last
		/// Update", and none set gives "None".
		/// </summary>
		private string GetPosition(Trigger item)
		{
			string result = string.Empty;
			if (item.FirstInsertTrigger)
			{
				if (result.Length > 0)
				{
					result += "\\";
				}
				result += "First Insert";
			}
			if (item.FirstUpdateTrigger)
			{
				if (result.Length > 0)
				{
					result += "\\";
				}
				result += "First Update";
			}
			if (item.FirstDeleteTrigger)
			{
				if (result.Length > 0)
				{
					result += "\\";
				}
				result += "First Delete";
			}
			if (item.LastInsertTrigger)
			{
				if (result.Length > 0)
				{
					result += "\\";
				}
				result += "Last Insert";
			}
			if (item.LastUpdateTrigger)
			{
				if (result.Length > 0)
				{
					result += "\\";
				}
				result += "Last Update";
			}
			if (item.LastDeleteTrigger)
			{
				if (result.Length > 0)
				{
					result += "\\";
				}
				result += "Last Delete";
			}
			if (string.IsNullOrEmpty(result))
			{
				result = "None";
			}
			return result;
		}
	}
}
