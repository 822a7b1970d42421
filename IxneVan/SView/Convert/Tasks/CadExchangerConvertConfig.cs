/*
 * Settings of the CADExchanger converter, in the shape ConvertConfigUtil writes to XML and reads
 * back by property name. The top class holds the general flags and one nested object per format
 * area. Each nested object starts non-null with its defaults, so loading fills it in place, and a
 * section that a file lacks keeps these values.
 */
namespace SView.Convert.Tasks
{
    /// <summary>
    /// The settings of the CADExchanger converter, named as the converter reads them. The flags
    /// are 0/1; VISIBILITY, ASM_VISIBILITY and FDT_VISIBILITY are -1 (no) or 0 (yes).
    /// </summary>
    public class CadExchangerConvertConfig
    {
        /// <summary>
        /// Property names are the XML element names, so a renamed property is skipped on load and
        /// silently keeps its default.
        /// </summary>
        public int FILAIRE { get; set; }
        public int VISIBILITY { get; set; } = -1;
        public int ASM_VISIBILITY { get; set; } = -1;
        public int FDT_VISIBILITY { get; set; } = -1;
        public int MODEL_DISPLAY { get; set; }
        public int META_PARAMETERS { get; set; }
        public int FDT { get; set; }
        public int PAR_SOLIDE { get; set; }
        public int PER_CATALOG { get; set; }
        public int WRITE_LOG_FILE { get; set; }
        public int BODY_TO_NURBS { get; set; }
        /// <summary>
        /// The one general flag on by default; the others start at 0.
        /// </summary>
        public int KEEP_ASSEMBLY { get; set; } = 1;
        public int MERGE_BODIES { get; set; }

        /// <summary>
        /// Lower-case property names, so the elements are written as tessellationConfig and so on.
        /// </summary>
        public TessellationConfig tessellationConfig { get; set; } = new TessellationConfig();
        public IgesConfig igesConfig { get; set; } = new IgesConfig();
        public ParasolidConfig parasolidConfig { get; set; } = new ParasolidConfig();
        public CatiaV5Config catiaV5Config { get; set; } = new CatiaV5Config();
        public SolidworksConfig solidworksConfig { get; set; } = new SolidworksConfig();
        public StepConfig stepConfig { get; set; } = new StepConfig();
        public PdfConfig pdfConfig { get; set; } = new PdfConfig();
        public JtConfig jtConfig { get; set; } = new JtConfig();
    }

    public class TessellationConfig
    {
        public int USE_TESSEL { get; set; }
        public int LINEAR_DIS { get; set; }
        public double LINEAR_TOL { get; set; } = 1;
        /// <summary>
        /// ANGULAR_TOL's default below, 0.261799 radians, is about 15 degrees (0.261799 × 180 / π ≈
        /// 15.0), the AngleTolerance default of ConvertConfig.
        /// </summary>
        public int ANGULAR_DIS { get; set; }
        /// <summary>
        /// Radians.
        /// </summary>
        public double ANGULAR_TOL { get; set; } = 0.261799;
    }

    public class IgesConfig
    {
        public int NAME_AS_406 { get; set; }
    }

    public class ParasolidConfig
    {
        /// <summary>
        /// Both Parasolid options are on by default.
        /// </summary>
        public int WRITE_BODY_ATTRIBUTES { get; set; } = 1;
        public int USE_PART_NAME { get; set; } = 1;
    }

    public class CatiaV5Config
    {
        public int WRITE_REF_PLANE_AS_HIDDEN { get; set; }
        public int WRITE_HYBRID_BODIES { get; set; }
        /// <summary>
        /// 19 to 28 (R19 to R28).
        /// </summary>
        public int WRITE_RELEASE { get; set; } = 21;
    }

    public class SolidworksConfig
    {
        public int MULTI_BODY { get; set; }
    }

    public class StepConfig
    {
        public int READ_FDT { get; set; }
        public int WRITE_FDT { get; set; }
        public int WRITE_FDT_POLYLINE { get; set; }
        /// <summary>
        /// The only STEP option whose default is not 0.
        /// </summary>
        public int WRITE_VERSION { get; set; } = 1;
        public int WRITE_ITEMNAME { get; set; }
        public int WRITE_PROPERTY { get; set; }
    }

    public class PdfConfig
    {
        public int RASTERIZE_TEXTS { get; set; }
        public int WRITE_PRC { get; set; }
        /// <summary>
        /// The mixed-case name is written to XML as it stands.
        /// </summary>
        public int Geo_FORMAT { get; set; }
    }

    public class JtConfig
    {
        public int JT_PMI_AS_SEMANTIC { get; set; }
        public int WRITE_XTBREP { get; set; }
        /// <summary>
        /// 8, 9 or 10.
        /// </summary>
        public int WRITE_RELEASE { get; set; } = 9;
        /// <summary>
        /// 0 by default, like the other JT flags except the release.
        /// </summary>
        public int WRITE_EXPORT_TYPE { get; set; }
    }
}
