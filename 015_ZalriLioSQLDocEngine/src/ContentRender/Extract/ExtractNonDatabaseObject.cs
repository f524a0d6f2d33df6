/*
 * Abstract base for extractors of non-database tree nodes; it only forwards the render context and
 * node.
 */
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal abstract class ExtractNonDatabaseObject<T> : ExtractObject<T> where T : DatabaseObjectNode
	{
		protected ExtractNonDatabaseObject(RenderContext render, T node) : base(render, node) { }
	}
}
