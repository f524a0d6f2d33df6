/*
 * Gives a label a Name, its only member.
 */
namespace ZalriLio.SQLDoc.Engine.ContentRender.Tagging
{
        internal interface ILabel 
        {
            string Name { get; }
        }
}
