/*
 * Defines a builder for Content. Run, Empty, Image and Tag return a Content directly. The Add
 * methods and the Begin/End pairs for lists, tables, rows and tagged sections return nothing, so
 * what they build comes out only through ToContent or ToContents.
 */
using System.Collections.Generic;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
namespace ZalriLio.SQLDoc.Engine.ContentRender.Model {
    internal interface IContentBuilder {
        Content Run(string s);

        Content Empty();

        Content Image(string name, string altText);

        void End();

        void Begin();

        void BeginList();

        void EndList();

        void Add(Content content);

        Content ToContent();

        void AddRun(string s);

        void AddRange(IEnumerable<Content> contents);

        Content Tag(Tag tag, params Content[] contents);

        void Begin(ITagged tagged);

        IList<Content> ToContents();

        void End(ITagged tagged);

        void AddTag(Tag tag, params Content[] contents);

        void BeginTable();

        void EndTable();

        void BeginRow();

        void EndRow();


    }
}
