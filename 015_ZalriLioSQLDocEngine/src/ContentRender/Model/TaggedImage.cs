/*
 * Tags an image by its name and alt text. Two instances are equal when both strings match, even if
 * they are different objects.
 */
using System;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
  internal class TaggedImage : ITagged, IEquatable<TaggedImage>
  {
    public TaggedImage(string imageName, string altText)
    {
      ImageName = imageName;
      AltText = altText;
    }

    public bool Equals(TaggedImage obj)
    {
      if (ReferenceEquals(null, obj))
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      return Equals(obj.ImageName, ImageName) && Equals(obj.AltText, AltText);
    }

    public string ImageName { get; }

    public string AltText { get; }

    public virtual Tag Tag
    {
      get { return Tags.Image; }
    }

    public bool Equals(ITagged other)
    {
      return Equals(other as TaggedImage);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj))
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      // Because this is an exact type check, a subclass instance never equals a TaggedImage
      // through this overload. The typed Equals above does not check the type.
      if (obj.GetType() != typeof (TaggedImage))
      {
        return false;
      }

      return Equals((TaggedImage) obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Null fields count as 0, so when both are null the result is 0*397 ^ 0 = 0. The unchecked
        // block lets the multiplication wrap on overflow.
        return (ImageName != null ? ImageName.GetHashCode() : 0)*397 ^ (AltText != null ? AltText.GetHashCode() : 0);
      }
    }

    public override string ToString()
    {
      return string.Format("{0}:{1} [{2}]", Tag, ImageName, AltText);
    }
  }
}
