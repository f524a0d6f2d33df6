// Stand-in for the comparison engine's TesselationScheme (ZalriLio.SQLCompare.Engine): the values its callers name.

namespace ZalriLio.SQLCompare.Engine
{
    public enum TesselationScheme
    {
        GeometryGrid,
        GeographyGrid,
    }
}
