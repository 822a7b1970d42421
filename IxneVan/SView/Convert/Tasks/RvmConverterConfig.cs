/*
 * Holds the RVM conversion settings: a base line and angle tolerance, a switch for custom levels
 * of detail, a default LOD tolerance whose level list gets 1, and six per-level tolerance sets.
 * Each RvmToleranceConfig built from a level scales the tolerance of every primitive kind by that
 * level, so levels 1 to 6 grow linearly coarser.
 */
using System.Collections.Generic;

namespace SView.Convert.Tasks
{
    /// <summary>
    /// The settings of the RVMConverter.
    /// </summary>
    public class RvmConverterConfig
    {
        public double LineTolerance { get; set; } = 1;
        public double AngleTolerance { get; set; } = 15;
        public bool CustomLOD { get; set; }
        /// <summary>
        /// The collection initializer adds 1 to the listLevel list that LODToleranceConfig already
        /// holds; it does not replace that list.
        /// </summary>
        public LODToleranceConfig DefaultTolerance { get; set; } = new LODToleranceConfig { listLevel = { 1 } };
        public List<RvmToleranceConfig> listToleranceLevel { get; set; } = new List<RvmToleranceConfig>
        {
            new RvmToleranceConfig(1), new RvmToleranceConfig(2), new RvmToleranceConfig(3),
            new RvmToleranceConfig(4), new RvmToleranceConfig(5), new RvmToleranceConfig(6)
        };
    }

    /// <summary>
    /// The tolerances of one LOD level for each kind of RVM primitive; higher levels are coarser.
    /// </summary>
    public class RvmToleranceConfig
    {
        public int Level { get; set; }
        public Tolerance TolEntity { get; set; }
        public Tolerance TolPyramid { get; set; }
        public Tolerance TolRectTorus { get; set; }
        public Tolerance TolCircTorus { get; set; }
        public Tolerance TolDish { get; set; }
        public Tolerance TolPortionSphere { get; set; }
        public Tolerance TolCone { get; set; }
        public Tolerance TolCylinder { get; set; }

        /// <summary>
        /// Private, so other code must build a level through the public constructor.
        /// </summary>
        private RvmToleranceConfig()
        {
        }

        public RvmToleranceConfig(int level)
        {
            Level = level;
            // Every primitive kind gets the same pair, 0.5 × level and 5 × level; level 3 gives
            // (1.5, 15).
            TolEntity = new Tolerance(0.5 * level, 5 * level);
            TolPyramid = new Tolerance(0.5 * level, 5 * level);
            TolRectTorus = new Tolerance(0.5 * level, 5 * level);
            TolCircTorus = new Tolerance(0.5 * level, 5 * level);
            TolDish = new Tolerance(0.5 * level, 5 * level);
            TolPortionSphere = new Tolerance(0.5 * level, 5 * level);
            TolCone = new Tolerance(0.5 * level, 5 * level);
            TolCylinder = new Tolerance(0.5 * level, 5 * level);
        }
    }
}
