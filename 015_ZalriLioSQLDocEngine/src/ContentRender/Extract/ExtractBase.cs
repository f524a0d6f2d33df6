/*
 * Base class for the page extractors. It holds the shared RenderContext and exposes its values to
 * subclasses and rendering code: date, resource path, project, preview and multi-database flags,
 * and node lookup. New is the factory that picks the extractor for a tree node by its NodeType,
 * routing every listed type through ExtractStandardNode with the matching node class. Subclasses
 * supply the page content, the footer and the raw content.
 */
using System;
using System.Collections.Generic;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal abstract class ExtractBase : ContentBuilder
	{
		protected readonly RenderContext Render;

		protected ExtractBase(RenderContext render)
		{
			Render = render;
		}
		public RenderContext RenderContext
		{
			get { return Render; }
		}
		/// <summary>
		/// The cast must agree with NodeType; for example, a node reporting Database has to be a
		/// DatabaseNode or the cast throws. A node type not listed throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static ExtractBase New(RenderContext render, DatabaseObjectNode node)
		{
			switch (node.NodeType)
			{
					case DatabaseObjectNode.NodeTypes.Project:
						return ExtractStandardNode<ProjectNode>.New(render, (ProjectNode)node);
					case DatabaseObjectNode.NodeTypes.Server:
						return ExtractStandardNode<ServerNode>.New(render, (ServerNode)node);
					case DatabaseObjectNode.NodeTypes.Databases:
						return ExtractStandardNode<DatabaseCollectionNode>.New(render, (DatabaseCollectionNode)node);
					case DatabaseObjectNode.NodeTypes.Database:
						return ExtractStandardNode<DatabaseNode>.New(render, (DatabaseNode)node);
					case DatabaseObjectNode.NodeTypes.ObjectType:
						return ExtractStandardNode<TypedListNode>.New(render, (TypedListNode)node);
					case DatabaseObjectNode.NodeTypes.DatabaseObject:
						return ExtractStandardNode<ObjectNode>.New(render, (ObjectNode)node);
					case DatabaseObjectNode.NodeTypes.Folder:
						return ExtractStandardNode<FolderNode>.New(render, (FolderNode)node);
					default:
						throw new ArgumentOutOfRangeException("node");
			}
		}
		public string GetDate()
		{
			return Render.GetDate();
		}
		public string PathToResources
		{
			get { return Render.PathToResources; }
		}
		public string ServerName
		{
			// Reads the server name from the render's root node, not from this extractor's own
			// node.
			get { return RenderContext.RootNode.ServerName; }
		}
		public Project.IProject Project
		{
			get { return Render.Project; }
		}
		public bool IsMultiDatabase
		{
			get { return Render.IsMultiDatabase; }
		}

		public bool IsPreview
		{
			get { return Render.IsPreview; }
		}

		public Dictionary<object, DatabaseObjectNode> NodeLookup
		{
			get { return Render.NodeLookup; }
		}

		public abstract Content GetContent();
		public abstract Content GetFooter();
		public abstract Content GetContentRaw();
	}
}
