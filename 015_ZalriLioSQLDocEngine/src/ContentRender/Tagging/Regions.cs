/*
 * Static set of tags naming regions of a rendered page, such as breadcrumbs, titles and tree
 * nodes; rendering passes register handlers on these fields. Plain regions come from the private
 * New helper, which makes a Tags under Tags.Region with the given name, while the node kinds are
 * made through Node.New.
 */
using System;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Tagging
{
    internal class Regions
    {
        public static readonly Tags BreadCrumbs = New("BreadCrumbs");
        public static readonly Tags HeaderText = New("HeaderText");
        public static readonly Tags QuickLinks = New("QuickLinks");
        public static readonly Tags Uses = New("Uses");
        public static readonly Tags UsedBy = New("UsedBy");

        public static readonly Tags ProjectContents = New("projectContents");
        public static readonly Tags ProjectLogo = New("projectLogo");
        public static readonly Tags ProjectDescription = New("projectDescription");
        public static readonly Tags ProjectAuthor = New("projectAuthor");
        public static readonly Tags MethodSignature = New("methodSignature");
        public static readonly Tags Title = New("Title");
        public static readonly Tags Wrapper = New("wrap");
        /// <summary>
        /// Must stay above the node kinds, since static initialisers run in text order and Node
        /// would still be null when they call Node.New.
        /// </summary>
        public static readonly Tags Node = New("Node");
        public static readonly Tags ProjectNode = Node.New("Project");
        public static readonly Tags ServerNode = Node.New("Server");
        public static readonly Tags DatabaseCollectionNode = Node.New("DatabaseCollection");
        public static readonly Tags DatabaseNode = Node.New("Database");
        public static readonly Tags FolderNode = Node.New("Folder");
        public static readonly Tags TypedListNode = Node.New("List");
        public static readonly Tags ObjectNode = Node.New("Object");

        private static Tags New(string name)
        {
            return new Tags(Tags.Region, name);
        }
    }
}
