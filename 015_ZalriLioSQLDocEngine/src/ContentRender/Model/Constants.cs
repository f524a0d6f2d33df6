using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
  internal class Constants
  {
    /// <summary>
    /// Each helper builds a fresh builder, so the static fields never share builder state.
    /// </summary>
    private static Content Run(string s)
    {
      var b = new ContentBuilder();
      return b.Run(s);
    }

    private static Content Tag(Tag tag)
    {
      var b = new ContentBuilder();
      return b.Tag(tag);
    }

    // I'm not sure if these statics are the right way to go, but I think they give a pretty good name precedence to where they are used.
    // They solve the impedance mismatch between not being able to mutate run text and wanting to share writing out the text of special words.
    public static readonly Content Yes = Tag(Tags.Yes);
    /// <summary>
    /// These shared instances are reused everywhere; Yes and No are bare tags while the others are
    /// fixed text runs.
    /// </summary>
    public static readonly Content No = Tag(Tags.No);
    public static readonly Content NONE = Run("NONE");
    public static readonly Content In = Run("In");
    public static readonly Content PRIMARY = Run("PRIMARY");
    public static readonly Content Zero = Run("0");
  }
}
