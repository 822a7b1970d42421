/*
 * Editable grid row for one level: its display label plus linear and angle tolerances for the
 * entity, quilt and cable groups.
 */
namespace IxneVan
{
    public class ToleranceShow
    {
        public string LODLevel { get; set; }

        public double EntityLine { get; set; }

        public double EntityAngle { get; set; }

        public double QuiltLine { get; set; }

        public double QuiltAngle { get; set; }

        public double CableLine { get; set; }

        public double CableAngle { get; set; }
    }
}
