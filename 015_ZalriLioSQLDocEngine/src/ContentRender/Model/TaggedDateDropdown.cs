/*
 * Option editor tag for a date dropdown at a Uri, holding the chosen value and the choices;
 * Options plays no part in equality.
 */
using System;
using System.Collections.Generic;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
    class TaggedDateDropdown : TaggedOptionBase
    {
        public TaggedDateDropdown(Uri uri, string value, IEnumerable<string> options)
            : base(uri, value)
        {
            Options = options;
        }

        public IEnumerable<string> Options { get; }
        public override Tag Tag => Tags.DateDropdown;
    }
}
