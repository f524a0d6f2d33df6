/*
 * Holds one difference as a fixed record: the object from each of two sides and a DifferenceType
 * value, all set once in the constructor.
 */
using ZalriLio.Shared.ComparisonInterfaces;

namespace ZalriLio.DependencyViewer.Engine
{
    internal class DVDifference
    {
        internal DVDifference(object objectIn1, object objectIn2, DifferenceType type)
        {
            ObjectIn1 = objectIn1;
            ObjectIn2 = objectIn2;
            DifferenceType = type;
        }

        internal object ObjectIn1
        {
            get;
        }

        internal object ObjectIn2
        {
            get;
        }

        internal DifferenceType DifferenceType
        {
            get;
        }
    }
}
