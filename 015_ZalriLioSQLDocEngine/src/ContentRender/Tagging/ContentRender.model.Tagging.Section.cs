/*
 * Defines a section label that is tagged with Tags.Section and carries a display title and an
 * optional image name, which stays null when the two-argument constructor is used.
 */
namespace ZalriLio.SQLDoc.Engine.ContentRender.Tagging
{
   public class Section : Label
   {
      public Section(string name, string title) 
         : this(name, title, null) {}
      public Section(string name, string title, string imageName)
         : base(Tags.Section, name)
      {
         Title = title;
         ImageName = imageName;
      }
      public string Title { get; }

      /// <summary>
      /// Singular returns the same text as Title, since no separate singular form is stored.
      /// </summary>
      public string Singular => Title;

      public string ImageName { get; }
   }
}
