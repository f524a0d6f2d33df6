/*
 * Named tags form a tree under one shared root label; every constructor funnels through the
 * private one, which rejects a null name.
 */
using System;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Tagging
{
    public class Label : Tag, ILabel
    {
        private Label(Tag parent, string name) : base(parent)
        {
            if (name == null) throw new ArgumentNullException("name");

            Name = name;
        }

        public Label(Label parent, string name) : this((Tag) parent, name)
        {
        }

        /// <summary>
        /// A bare name is parented to RootLabel.
        /// </summary>
        public Label(string name) : this(RootLabel, name)
        {
        }

        public static Label RootLabel { get; } = new Label(Tag.Root, "Label");

        public override string Name { get; }

        public override string ToString()
        {
            // Prints parent then own name, so "X" under RootLabel gives "Label.X".
            return $"{Parent.Name}.{Name}";
        }
    }
}
