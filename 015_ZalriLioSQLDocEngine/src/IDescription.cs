/*
 * A description made of its text, a Uri and a name.
 */
using System;

namespace ZalriLio.SQLDoc.Engine
{
    public interface IDescription
    {
        string Text { get; }
        Uri Uri { get; }
        string GetName();
    }
}
