/*
 * Marks an item that carries a Tag and can be compared for equality with any other ITagged.
 */
using System;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Tagging
{
    internal interface ITagged : IEquatable<ITagged>
    {
        Tag Tag { get; }
    }
}
