using System.Collections.Generic;

namespace SView.Convert.Tasks
{
    /// <summary>
    /// The settings of the CadConverter (SVL and SVLX output). Every property is a setting that
    /// ConvertConfigUtil saves and loads; ID is not a setting but says where the caller stores it.
    /// </summary>
    public class ConvertConfig
    {
        public string ID = "";

        public string OutputFormat { get; set; } = ".svlx";

        public bool BoundaryLine { get; set; } = true;
        public bool HiddenObject { get; set; }
        public bool SpaceSpot { get; set; }
        public bool SpaceLine { get; set; }
        public bool CustomView { get; set; } = true;
        public bool ModelProperty { get; set; } = true;
        public bool GeoProperty { get; set; }
        public bool Cable { get; set; } = true;
        public bool CableSheath { get; set; }
        public bool Layer { get; set; } = true;
        public bool PMI { get; set; } = true;
        public bool Forcetess { get; set; }
        public bool PreView { get; set; }
        public bool OnlyCurrent { get; set; }
        public bool Snapshot { get; set; } = true;
        public bool HiddenInstance { get; set; }

        /// <summary>
        /// 0 means not set; otherwise 0.5 (fine) to 10 (coarse).
        /// </summary>
        public double LineTolerance { get; set; } = 1;
        /// <summary>
        /// Degrees; 0 means not set.
        /// </summary>
        public double AngleTolerance { get; set; } = 15;

        public int OutputMode { get; set; }
        public int Compress { get; set; }
        public int Merge { get; set; }
        public int MeshMerge { get; set; }
        public int OutputLog { get; set; }
        public bool OutputDebugInfo { get; set; }
        public bool ModelCompare { get; set; }

        public bool CustomLOD { get; set; }
        /// <summary>
        /// The LOD levels written for the whole model.
        /// </summary>
        public LODToleranceConfig DefaultTolerance { get; set; } = new LODToleranceConfig { listLevel = { 1 } };
        public List<LODToleranceConfig> listSpecialTolerance { get; set; } = new List<LODToleranceConfig>();
        public List<Eliminate> listEliminate { get; set; } = new List<Eliminate>();
        public List<ToleranceConfig> listToleranceLevel { get; set; } = new List<ToleranceConfig>
        {
            new ToleranceConfig(1), new ToleranceConfig(2), new ToleranceConfig(3),
            new ToleranceConfig(4), new ToleranceConfig(5), new ToleranceConfig(6)
        };
    }

    /// <summary>
    /// LOD levels (1 to 6) for the parts that Type and Info pick: Type 0 a file name, 1 a name.
    /// </summary>
    public class LODToleranceConfig
    {
        public int Type { get; set; }
        public string Info { get; set; } = "";
        public List<int> listLevel { get; set; } = new List<int>();
    }

    /// <summary>
    /// A rule removing parts: Type 0 file, 1 name, 2 size; Comparison 0 "=", 1 "&gt;", 2 "&lt;"
    /// (size only).
    /// </summary>
    public class Eliminate
    {
        public int Type { get; set; }
        public int Comparison { get; set; }
        public string Value { get; set; } = "";
    }

    /// <summary>
    /// The kinds of a rule in ConfigWindow's lists, in the order it shows them.
    /// </summary>
    public enum FilterType
    {
        nStl,
        nBrepTriangles,
        nSize
    }

    /// <summary>
    /// The comparisons of a size rule in ConfigWindow, in the order it shows them.
    /// </summary>
    public enum Comparison
    {
        Less,
        Greater
    }

    /// <summary>
    /// A linear and an angular tolerance.
    /// </summary>
    public class Tolerance
    {
        public double LinerTor { get; set; }
        public double AngleTor { get; set; }

        public Tolerance()
        {
        }

        public Tolerance(double linerTor, double angleTor)
        {
            LinerTor = linerTor;
            AngleTor = angleTor;
        }
    }

    /// <summary>
    /// The tolerances of one LOD level for solids, surfaces and cables; higher levels are coarser.
    /// </summary>
    public class ToleranceConfig
    {
        public int Level { get; set; }
        public Tolerance TolEntity { get; set; }
        public Tolerance TolQuilt { get; set; }
        public Tolerance TolCable { get; set; }

        private ToleranceConfig()
        {
        }

        public ToleranceConfig(int level)
        {
            Level = level;
            TolEntity = new Tolerance(0.5 * level, 5 * level);
            TolQuilt = new Tolerance(0.5 * level, 5 * level);
            TolCable = new Tolerance(0.5 * level, 5 * level);
        }
    }
}
