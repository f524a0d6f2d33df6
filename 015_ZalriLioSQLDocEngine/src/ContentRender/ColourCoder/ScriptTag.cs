/*
 * Defines the fixed set of syntax-colouring tags for script text, one per listed FormattingType,
 * each a Label under Tags.ScriptTag carrying a colour. Every static tag is built through New,
 * which also records it so that Get can map a formatting type back to its tag.
 */
using System.Collections.Generic;
using System.Drawing;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.ColourCoder
{
   class ScriptTag : Label
   {
      /// <summary>
      /// Declared first because static initializers run in textual order; the tag fields below call
      /// New, which would hit a null dictionary if this came later.
      /// </summary>
      private static readonly Dictionary<FormattingType, ScriptTag> s_TypeToTag = new Dictionary<FormattingType, ScriptTag>();

      public static ScriptTag Normal = New(FormattingType.Normal, Color.Black);
      public static ScriptTag WhiteSpace = New(FormattingType.WhiteSpace, Color.Black);
      public static ScriptTag String = New(FormattingType.String, Color.OrangeRed);
      public static ScriptTag Comment = New(FormattingType.Comment, Color.Green);
      public static ScriptTag Keyword = New(FormattingType.Keyword, Color.Blue);
      public static ScriptTag Function = New(FormattingType.Function, Color.Magenta);
      public static ScriptTag SystemView = New(FormattingType.SystemView, Color.Green);
      public static ScriptTag Operator = New(FormattingType.Operator, Color.Gray);
      public static ScriptTag StoredProcedure = New(FormattingType.StoredProcedure, Color.DarkRed);

      ScriptTag(string name, Color color)
         : base(Tags.ScriptTag, name)
      {
         Color = color;
      }

      public Color Color { get; }

      public static ScriptTag Get(FormattingType type)
      {
         // A FormattingType with no tag field here throws KeyNotFoundException.
         return s_TypeToTag[type];
      }

      static ScriptTag New(FormattingType type, Color color)
      {
         // The label name is the enum member name, so FormattingType.Keyword gives "Keyword".
         var tag = new ScriptTag(type.ToString(), color);
         // Add throws on a duplicate, so each FormattingType can have only one tag.
         s_TypeToTag.Add(type, tag);
         return tag;
      }

   }

}
