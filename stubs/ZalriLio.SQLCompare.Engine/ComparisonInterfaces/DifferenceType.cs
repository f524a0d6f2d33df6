// Stand-in for the comparison interfaces' DifferenceType (ZalriLio.Shared.ComparisonInterfaces):
// how an object of one side stands to its match on the other.

namespace ZalriLio.Shared.ComparisonInterfaces
{
    public enum DifferenceType
    {
        Same,
        Different,
        LeftOnly,
        RightOnly,
    }
}
