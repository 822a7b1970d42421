/*
 * Checks how Options sets up converter settings, the task database and the open-file filter from
 * the files in the test output folder. Each test gets a new instance, so the constructor points
 * the current directory at the output folder and fills Options.infoList before every test, and
 * Dispose restores the directory afterward. Per-user files that a test overwrites are moved aside
 * by SetAside and brought back when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SView.Convert.Tasks;
using Xunit;

namespace IxneVan.Tests
{
    /// <summary>
    /// The options read at startup, run on the files the build ships in the output folder.
    /// </summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Paths are built by plain string concatenation with backslashes, so every relative name
        /// added to this folder has to start with its own separator.
        /// </summary>
        private static readonly string UserFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\TalraTo\\IxneVan\\6.2";
        private string currentDirectory = Environment.CurrentDirectory;

        public StartTests()
        {
            // Options builds its paths from the current directory, so this must be set before
            // InitInputOutputInfo reads the shipped table.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Options.InitInputOutputInfo();
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = currentDirectory;
        }

        /// <summary>
        /// Moves a per-user file out of the way for a test and puts it back after.
        /// </summary>
        private sealed class SetAside : IDisposable
        {
            private string path;

            /// <summary>
            /// Any existing user file is renamed with a ".saved" suffix, which lets the code under
            /// test see the file as missing.
            /// </summary>
            public SetAside(string path)
            {
                this.path = path;
                if (File.Exists(path))
                {
                    File.Move(path, path + ".saved");
                }
            }

            public void Dispose()
            {
                // The file the test created is deleted first, so that moving the saved copy back
                // has a free target.
                File.Delete(path);
                if (File.Exists(path + ".saved"))
                {
                    File.Move(path + ".saved", path);
                }
            }
        }

        [Fact]
        public void EachConvertersSettingsFileIsCopiedToTheUserOnceAndEditsAreKept()
        {
            List<string> configFiles = Options.infoList.Select(info => info.ConfigFile).Distinct().ToList();
            // Several formats can share one settings file, so the distinct names are counted. The
            // build must ship all five.
            Assert.Equal(5, configFiles.Count);
            Assert.All(configFiles, configFile => Assert.True(File.Exists(Environment.CurrentDirectory + configFile), configFile));

            List<SetAside> setAside = configFiles.Select(configFile => new SetAside(UserFolder + configFile)).ToList();
            try
            {
                Options.InitDefaultConvertConfigFile();
                Assert.All(configFiles, configFile => Assert.Equal(File.ReadAllText(Environment.CurrentDirectory + configFile), File.ReadAllText(UserFolder + configFile)));

                File.WriteAllText(UserFolder + configFiles[0], "edited");
                // The second run leaves the edited file alone, which shows that copying happens
                // only when the user file is missing.
                Options.InitDefaultConvertConfigFile();
                Assert.Equal("edited", File.ReadAllText(UserFolder + configFiles[0]));
            }
            finally
            {
                setAside.ForEach(file => file.Dispose());
            }
        }

        [Fact]
        public void APerUserDatabaseUnder2000BytesIsPassedOverForTheBundledOne()
        {
            string userDatabase = UserFolder + "\\sview.s3db";
            string bundledDatabase = Environment.CurrentDirectory + "\\sview.s3db";
            using (new SetAside(userDatabase))
            {
                // With no user database present, the bundled file is copied to the user folder and
                // that copy is chosen. It holds no tasks.
                Options.InitDbFilePath();
                Assert.Equal(userDatabase, Options.dbFilePath);
                Assert.Equal(File.ReadAllBytes(bundledDatabase), File.ReadAllBytes(userDatabase));
                Assert.Empty(new DBManager(userDatabase).GetTasks());

                // These 9 bytes are far under the size limit, so the next call falls back to the
                // bundled path.
                File.WriteAllText(userDatabase, "too small");
                Options.InitDbFilePath();
                Assert.Equal(bundledDatabase, Options.dbFilePath);
            }
        }

        [Fact]
        public void TheFilterListsAllFormatsFirstThenEachInputFormatOfTheTable()
        {
            List<string> listFilter = new List<string> { "All|" };
            Options.ReadFilter(Environment.CurrentDirectory + "\\Filter.xml", listFilter);

            List<InOutPutInfo> inputs = Options.infoList.GroupBy(info => info.InputFormat).Select(group => group.First()).ToList();
            // ReadFilter adds one entry per distinct input format, taken in order of first
            // appearance. It also appends each extension plus ';' to the first entry. For example,
            // formats A with "x" and B with "y" give "All|x;y;", "|A|x" and "|B|y".
            Assert.Equal(inputs.Count + 1, listFilter.Count);
            Assert.Equal("All|" + string.Concat(inputs.Select(info => info.InputFormatExt + ";")), listFilter[0]);
            Assert.Equal(inputs.Select(info => "|" + info.InputFormat + "|" + info.InputFormatExt), listFilter.Skip(1));

            // A missing filter file adds nothing and throws nothing, so the count stays the same.
            Options.ReadFilter(Environment.CurrentDirectory + "\\missing.xml", listFilter);
            Assert.Equal(inputs.Count + 1, listFilter.Count);
        }

        [Fact]
        public void EachShippedConverterSettingsFileLoads()
        {
            foreach (string configFile in Options.infoList.Select(info => info.ConfigFile).Distinct())
            {
                string path = Environment.CurrentDirectory + configFile;
                // Turning backslashes into '/' lets GetFileName find the name on systems where
                // backslash is not a separator. The name decides which loader is used.
                switch (Path.GetFileName(configFile.Replace('\\', '/')))
                {
                    case "CADExchanger.config":
                        ConvertConfigUtil.Load(path);
                        break;
                    case "RVMConverter.config":
                        ConvertConfigUtil.LoadRvmConverterConfig(path);
                        break;
                    case "JcdConverter.config":
                        ConvertConfigUtil.LoadJcdConvertConfig(path);
                        break;
                    default:
                        ConvertConfigUtil.Load(new ConvertConfig(), path);
                        break;
                }
                // loadStatus is shared static state, so it is checked right after each load.
                Assert.True(ConvertConfigUtil.loadStatus == 0, configFile);
            }
            ConvertConfigUtil.Load(new ConvertConfig(), Environment.CurrentDirectory + "\\InitDefault.config");
            Assert.Equal(0, ConvertConfigUtil.loadStatus);
        }
    }
}
