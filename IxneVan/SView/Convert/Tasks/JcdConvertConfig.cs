namespace SView.Convert.Tasks
{
    /// <summary>
    /// The settings of the JcdConverter.
    /// </summary>
    public class JcdConvertConfig
    {
        public double LineTolerance { get; set; } = 1;
        public int JewelType { get; set; }
    }
}
