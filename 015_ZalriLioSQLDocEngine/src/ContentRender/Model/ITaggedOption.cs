/*
 * An option that carries a Tag, a Uri and a string Value, and can be compared for equality with
 * any ITagged.
 */
using System;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
    internal interface ITaggedOption : ITagged, IEquatable<ITagged>
    {
        Uri Uri { get; }
        string Value { get; }

    }
}
