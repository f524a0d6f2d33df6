// Stand-in for the comparison engine's SpatialIndex (ZalriLio.SQLCompare.Engine): an index on a
// spatial column. Registration reads none.

namespace ZalriLio.SQLCompare.Engine
{
    public class SpatialIndex : Index
    {
        public SpatialIndex(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public TesselationScheme TesselationScheme { get; set; }
        public Model.DatabaseObjects.TablesViews.Enums.SpatialIndexType SpatialIndexType { get; set; }
        public double BoundingBoxXMin { get; set; }
        public double BoundingBoxYMin { get; set; }
        public double BoundingBoxXMax { get; set; }
        public double BoundingBoxYMax { get; set; }
        public int CellsPerObject { get; set; }
        public string Level1Grid { get; set; }
        public string Level2Grid { get; set; }
        public string Level3Grid { get; set; }
        public string Level4Grid { get; set; }
    }
}
