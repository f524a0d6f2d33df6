/*
 * Defines a fixed set of named style labels, each built once as a static field. The constructors
 * are private, so no other code can add styles. A style may carry a default Content value, and the
 * one-argument form leaves that value null.
 */
using ZalriLio.SQLDoc.Engine.ContentRender.Model;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Tagging
{
	/// <summary>
	/// Type-safe pseudo-enumeration containing model tags and other predefined labels.
	/// </summary>
	internal class Style : Label
	{
		private Style(string name) : this(name, null) { }
		
		/// <summary>
		/// Only the name goes to the Label base, and no parent label is passed, unlike in Tags.
		/// </summary>
		private Style(string name, Content defaultValue) : base(name)
		{
			DefaultValue = defaultValue;
		}

		public Content DefaultValue { get; }

		/// <summary>
		/// The New helpers let each static field below be created in one short expression.
		/// </summary>
		private static Style New(string name)
		{
			return new Style(name);
		}
		private static Style New(string name, Content defaultValue)
		{
			return new Style(name,defaultValue);
		}

		public static readonly Style SectionTitle = New("sectionTitle");
		public static readonly Style SectionContents = New("sectionContents");
		
		public static readonly Style TickCross = New("TickCross");
		
		public static readonly Style Tick = New("Tick", Constants.No);
		public static readonly Style Cross = New("Cross", Constants.Yes);
		public static readonly Style DependencyList = New("DependencyList");
		/// <summary>
		/// Names are used exactly as given and may contain spaces or slashes.
		/// </summary>
		public static readonly Style DefaultIsNone = New("Default is NONE", Constants.NONE);
		public static readonly Style InOut = New("In/Out", Constants.In);
		public static readonly Style FileGroup = New("In/Out", Constants.PRIMARY);
		
		public static readonly Style SQLScript = New("sqlScript");
		public static readonly Style SQLScriptEncrypted = New("sqlScriptEncrypted");
		public static readonly Style Description = New("Description");
		public static readonly Style NameStyle = New("Name");
		
		public static readonly Style Hexadecimal = New("Hexadecimal");
		public static readonly Style Numeric = New("Numeric");
		public static readonly Style NonZero = New("Non Zero", Constants.Zero);
		
		public static readonly Style Left = New("Left");
		public static readonly Style Right = New("Right");
		public static readonly Style Natural = New("Natural");
		public static readonly Style Center = New("Center");
		
	}
}
