/*
 * Writes an IxneVanCmd.cfg format table of three rows into a temporary folder, makes that folder
 * current and loads it with Options.InitInputOutputInfo. The test then checks that the rows load
 * in file order and that LoadTypeConfigPath picks a settings file for an output extension. An
 * extension with no row falls back to Options.defaultConfigPath. Both the current directory and
 * the folder are restored in finally.
 */
using System;
using System.IO;
using Xunit;

namespace IxneVan.Tests
{
    public class OptionsTests
    {
        [Fact]
        public void TheFormatTableLoadsAndGivesEachOutputItsSettingsFile()
        {
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(directory);
            string currentDirectory = Environment.CurrentDirectory;
            try
            {
                // Two rows have the ".svlx" output, and the expected b.config shows that the first
                // matching row wins over the later c.config.
                File.WriteAllText(Path.Combine(directory, "IxneVanCmd.cfg"), @"{ ""FormatTable"": [
                    { ""InputFormat"": ""STEP (*.stp)"", ""InputFormatExt"": ""*.stp"", ""OutputFormat"": ""SVL (*.svl)"", ""OutputFormatExt"": "".svl"", ""ConfigFile"": ""\\a.config"", ""Input"": ""STEP"", ""Output"": ""SVL"" },
                    { ""InputFormat"": ""IGES (*.igs)"", ""InputFormatExt"": ""*.igs"", ""OutputFormat"": ""SVL2.0 (*.svlx)"", ""OutputFormatExt"": "".svlx"", ""ConfigFile"": ""\\b.config"", ""Input"": ""IGES"", ""Output"": ""SVLX"" },
                    { ""InputFormat"": ""STEP (*.stp)"", ""InputFormatExt"": ""*.stp"", ""OutputFormat"": ""SVL2.0 (*.svlx)"", ""OutputFormatExt"": "".svlx"", ""ConfigFile"": ""\\c.config"", ""Input"": ""STEP"", ""Output"": ""SVLX"" } ] }");
                Environment.CurrentDirectory = directory;
                Options.defaultConfigPath = "default.config";
                Options.InitInputOutputInfo();

                Assert.Equal(3, Options.infoList.Count);
                Assert.Equal("IGES (*.igs)", Options.infoList[1].InputFormat);
                // The JSON "\\b.config" reads as \b.config, and the expected path is the current
                // directory, one backslash and that value, hence two backslashes in a row.
                Assert.Equal(Environment.CurrentDirectory + "\\\\b.config", Options.LoadTypeConfigPath(".svlx"));
                // ".fbx" matches no row, so the configured default comes back unchanged.
                Assert.Equal("default.config", Options.LoadTypeConfigPath(".fbx"));
            }
            finally
            {
                Environment.CurrentDirectory = currentDirectory;
                Directory.Delete(directory, true);
            }
        }
    }
}
