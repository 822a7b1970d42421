/*
 * Saves each settings kind with ConvertConfigUtil and loads it back, counting a round trip as good
 * when ToString gives the same text for the saved and the loaded object. It also checks that
 * loading into an existing ConvertConfig overwrites only the settings the text names. A third test
 * checks loadStatus after each load: 0 on success, -1 for text that is not a settings file or a
 * missing file, and -2 for another converter's settings.
 */
using System.IO;
using SView.Convert.Tasks;
using Xunit;

namespace IxneVan.Tests
{
    public class ConvertConfigUtilTests
    {
        [Fact]
        public void EachKindIsLoadedBackAsSaved()
        {
            // GetTempFileName creates an empty file. All four kinds share it, each Save
            // overwriting the last, and the finally block deletes it even when an assertion fails.
            string path = Path.GetTempFileName();
            try
            {
                // Values are set at the top level, in nested lists and in a per-level tolerance,
                // so the round trip covers each sort of member.
                ConvertConfig config = new ConvertConfig { Layer = false, LineTolerance = 2.5, OutputFormat = ".svl" };
                config.DefaultTolerance.listLevel.Add(4);
                config.listEliminate.Add(new Eliminate { Type = 2, Comparison = 1, Value = "100" });
                config.listSpecialTolerance.Add(new LODToleranceConfig { Type = 1, Info = "bolt", listLevel = { 2, 3 } });
                config.listToleranceLevel[5].TolCable.AngleTor = 42;
                ConvertConfigUtil.Save(config, path);
                // The file is loaded into a fresh ConvertConfig, so every value compared below can
                // only have come from the file.
                ConvertConfig loaded = ConvertConfigUtil.Load(new ConvertConfig(), path);
                Assert.Equal(0, ConvertConfigUtil.loadStatus);
                // The value is also checked directly, because the ToString comparison would still
                // pass if ToString left this nested member out.
                Assert.Equal(42, loaded.listToleranceLevel[5].TolCable.AngleTor);
                Assert.Equal(ConvertConfigUtil.ToString(config), ConvertConfigUtil.ToString(loaded));

                CadExchangerConvertConfig cadExchanger = new CadExchangerConvertConfig();
                cadExchanger.tessellationConfig.ANGULAR_TOL = 0.4;
                cadExchanger.jtConfig.WRITE_RELEASE = 10;
                ConvertConfigUtil.Save(cadExchanger, path);
                // The one-argument Load returns a CadExchangerConvertConfig, while the RVM and JCD
                // kinds use their own loaders below.
                Assert.Equal(ConvertConfigUtil.ToString(cadExchanger), ConvertConfigUtil.ToString(ConvertConfigUtil.Load(path)));

                RvmConverterConfig rvm = new RvmConverterConfig { CustomLOD = true };
                rvm.listToleranceLevel[2].TolDish.LinerTor = 7;
                ConvertConfigUtil.Save(rvm, path);
                Assert.Equal(ConvertConfigUtil.ToString(rvm), ConvertConfigUtil.ToString(ConvertConfigUtil.LoadRvmConverterConfig(path)));

                JcdConvertConfig jcd = new JcdConvertConfig { LineTolerance = 0.25, JewelType = 2 };
                ConvertConfigUtil.Save(jcd, path);
                Assert.Equal(ConvertConfigUtil.ToString(jcd), ConvertConfigUtil.ToString(ConvertConfigUtil.LoadJcdConvertConfig(path)));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ASettingAbsentFromTheFileKeepsItsValue()
        {
            ConvertConfig config = new ConvertConfig { Layer = false, PMI = true };
            // Layer is absent from the text, so it must stay false. PMI is named, so it goes from
            // true to false.
            ConvertConfigUtil.LoadFromString(config, "<ConvertConfig><PMI>False</PMI></ConvertConfig>");
            Assert.Equal(0, ConvertConfigUtil.loadStatus);
            Assert.False(config.PMI);
            Assert.False(config.Layer);
            // The six tolerance levels survive the load, neither emptied nor added to.
            Assert.Equal(6, config.listToleranceLevel.Count);
        }

        [Fact]
        public void ABrokenFileOrAnotherConvertersFileIsRefused()
        {
            ConvertConfig config = new ConvertConfig { Layer = false };
            ConvertConfigUtil.LoadFromString(config, "not a settings file");
            Assert.Equal(-1, ConvertConfigUtil.loadStatus);
            // A missing file gives -1, the same as unreadable text, rather than an exception.
            ConvertConfigUtil.Load(config, Path.Combine(Path.GetTempPath(), "missing.config"));
            Assert.Equal(-1, ConvertConfigUtil.loadStatus);

            // JCD settings loaded into a ConvertConfig give -2 and leave the target untouched, as
            // the Layer check shows.
            ConvertConfigUtil.LoadFromString(config, ConvertConfigUtil.ToString(new JcdConvertConfig()));
            Assert.Equal(-2, ConvertConfigUtil.loadStatus);
            Assert.False(config.Layer);
            // The refusal also holds the other way round, with ConvertConfig text given to the RVM
            // loader.
            ConvertConfigUtil.LoadRvmConverterConfigFromString(ConvertConfigUtil.ToString(config));
            Assert.Equal(-2, ConvertConfigUtil.loadStatus);
        }
    }
}
