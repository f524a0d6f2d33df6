/*
 * Contract for values that carry a Tag and compare with other tagged values.
 */
using System;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Tagging
{
    public interface ITagged : IEquatable<ITagged>
    {
        Tag Tag { get; }
    }
}
