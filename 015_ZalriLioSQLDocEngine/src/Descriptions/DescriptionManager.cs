/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace ZalriLio.SQLDoc.Engine.Descriptions
{
    internal class DescriptionManager
    {
    }
}
