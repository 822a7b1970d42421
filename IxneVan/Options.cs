/*
 * Holds application settings as static state, read from the exe's appSettings and saved back
 * through WriteOptions. ReadOptions loads the keys, then LoadOption repairs them: it falls back to
 * a database copy under the user's Personal folder, loads the format table from IxneVanCmd.cfg
 * into infoList, copies each listed convert config file into that folder, defaults the output path
 * and puts the chosen language dictionary last. InitInputOutputInfo must run before
 * InitDefaultConvertConfigFile, because the file list is built from infoList. LoadTypeConfigPath
 * later picks a config file by output extension.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace IxneVan
{
    public class Options
    {
        #region

        /// <summary>
        /// Key names in appSettings; Chinese and English below are values compared with the
        /// Language setting, not keys.
        /// </summary>
        public const string Language = "Language";

        public const string DefaultConfigPath = "DefaultConfigPath";

        public const string DBFilePath = "DBFilePath";

        public const string OutputPath = "OutputPath";

        public const string MaxTaskCount = "MaxTaskCount";

        public const string Chinese = "Chinese";

        public const string English = "English";

        public const string OutputType = "OutputType";

        #endregion

        #region
        public static string language;

        public static string defaultConfigPath;

        public static string dbFilePath;

        public static string outputPath;

        public static string openFilter = null;

        public static string outputType = null;

        /// <summary>
        /// Default only until ReadOptions parses the MaxTaskCount setting.
        /// </summary>
        public static int maxTaskCount = 5;

        /// <summary>
        /// Rows of the FormatTable in IxneVanCmd.cfg; loadJson replaces the whole list, and it is
        /// left as it was when that file is absent.
        /// </summary>
        public static List<InOutPutInfo> infoList = new List<InOutPutInfo>();

        public static List<InOutPutInfo> infoList_Show = new List<InOutPutInfo>();

        /// <summary>
        /// Distinct ConfigFile values gathered from infoList; the list is only appended to, never
        /// cleared.
        /// </summary>
        public static List<string> convertConfigFileList = new List<string>();

        #endregion

        private string configPath = string.Empty;

        public Options()
        {
        }

        public static void ReadOptions()
        {
            language = ConfigurationManager.AppSettings[Language];
            defaultConfigPath = ConfigurationManager.AppSettings[DefaultConfigPath];
            dbFilePath = ConfigurationManager.AppSettings[DBFilePath];
            outputPath = ConfigurationManager.AppSettings[OutputPath];
            // Int32.Parse throws if the setting is missing or not a number, and LoadOption then
            // does not run.
            maxTaskCount = Int32.Parse(ConfigurationManager.AppSettings[MaxTaskCount]);
            outputType = ConfigurationManager.AppSettings[OutputType];

            LoadOption();
        }

        public static void LoadOption()
        {
            // Only a stored path whose file no longer exists is replaced; an existing one is kept
            // even if it differs from the Personal-folder default.
            if (!File.Exists(dbFilePath))
            {
                InitDbFilePath();
            }

            InitInputOutputInfo();
            InitDefaultConvertConfigFile();

            if (!Directory.Exists(outputPath))
            {
                InitOutputPath();
            }

            // Any value other than exactly English, including a missing setting, selects the
            // Chinese dictionary.
            if (language == English)
            {
                LoadLangage("Resources\\en-us.xaml");
            }
            else
            {
                LoadLangage("Resources\\zh-cn.xaml");
            }
        }

        /// <summary>
        /// Updates one existing key in the exe configuration and saves it. Any failure, including a
        /// key absent from appSettings (a null Settings entry), is swallowed, so the in-memory
        /// field may differ from what is saved.
        /// </summary>
        public static void WriteOptions(string keyName, string newValue)
        {
            try
            {
                Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                cfa.AppSettings.Settings[keyName].Value = newValue;
                cfa.Save();
            }
            catch (Exception)
            {
            }
        }

        public static void InitDbFilePath()
        {
            string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\TalraTo\\IxneVan\\6.2";
            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }

            dbFilePath = dataPath + "\\sview.s3db";

            // Seeds the per-user database from the copy beside the program only when the user copy
            // is missing, so an existing user database is not overwritten.
            if (!File.Exists(dbFilePath) && File.Exists(Environment.CurrentDirectory + "\\sview.s3db"))
            {
                File.Copy(Environment.CurrentDirectory + "\\sview.s3db", dbFilePath);
            }

            FileInfo fi = new FileInfo(dbFilePath);
            // The || keeps Length from being read on a missing file, where FileInfo.Length throws;
            // a file under 2000 bytes is treated as unusable and the program-folder path is used
            // instead.
            if (!File.Exists(dbFilePath) || fi.Length < 2000)
            {
                dbFilePath = Environment.CurrentDirectory + "\\sview.s3db";
            }

            WriteOptions(DBFilePath, dbFilePath);
        }

        public static void InitDefaultConfigPath()
        {
            // The field is set even when the file is missing; only saving it depends on the file
            // existing.
            defaultConfigPath = Environment.CurrentDirectory + "\\InitDefault.config";
            if (!File.Exists(defaultConfigPath))
            {
                return;
            }

            WriteOptions(DefaultConfigPath, defaultConfigPath);
        }

        public static void InitDefaultConvertConfigFile()
        {
            string strLocalPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\TalraTo\\IxneVan\\6.2";
            GetAllConvertConfigFile();
            for (int i = 0; i < Options.convertConfigFileList.Count; ++i)
            {
                // ConfigFile is appended with no separator, so a leading backslash is what splits
                // it from the folder: for \cfg\a.xml the copy goes to cfg\a.xml inside the local
                // folder, whose cfg subfolder is created first.
                string strLocalFile = strLocalPath + convertConfigFileList[i];
                string strLocalDirectory = strLocalFile.Substring(0, strLocalFile.LastIndexOf("\\"));
                if (!Directory.Exists(strLocalDirectory))
                {
                    Directory.CreateDirectory(strLocalDirectory);
                }

                string strCurPath = Environment.CurrentDirectory + Options.convertConfigFileList[i];
                // Copies only when the user has no copy yet, so a user's edited config is kept
                // across runs.
                if (!File.Exists(strLocalFile) && File.Exists(strCurPath))
                {
                    File.Copy(strCurPath, strLocalFile);
                }
            }
        }

        public static void GetAllConvertConfigFile()
        {
            foreach (InOutPutInfo inOutputInfo in Options.infoList)
            {
                // Skips duplicates, so several formats sharing one config file copy it only once.
                if (!Options.convertConfigFileList.Contains(inOutputInfo.ConfigFile))
                {
                    Options.convertConfigFileList.Add(inOutputInfo.ConfigFile);
                }
            }
        }

        public static void InitOutputPath()
        {
            outputPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            WriteOptions(OutputPath, outputPath);
        }

        public static void InitInputOutputInfo()
        {
            string cmdCfgPath = Environment.CurrentDirectory + "\\IxneVanCmd.cfg";

            if (!System.IO.File.Exists(cmdCfgPath))
            {
                return;
            }

            loadJson(cmdCfgPath);
        }

        private static void loadJson(string path)
        {
            infoList = new List<InOutPutInfo>();
            string line;
            using (StreamReader reader = new StreamReader(path))
            {
                line = reader.ReadToEnd();
            }
            JObject obj = JObject.Parse(line);
            // The file must be a JSON object with a FormatTable array; every element needs all
            // seven keys, since a missing key yields a null token and its ToString call throws.
            JArray feats = (JArray)obj["FormatTable"];
            foreach (JToken feat in feats)
            {
                InOutPutInfo io = new InOutPutInfo();
                io.InputFormat = feat["InputFormat"].ToString();
                io.InputFormatExt = feat["InputFormatExt"].ToString();
                io.OutputFormat = feat["OutputFormat"].ToString();
                io.OutputFormatExt = feat["OutputFormatExt"].ToString();
                io.ConfigFile = feat["ConfigFile"].ToString();
                io.Input = feat["Input"].ToString();
                io.Output = feat["Output"].ToString();
                infoList.Add(io);
            }
        }

        /// <summary>
        /// Returns the config file of the first infoList row whose OutputFormatExt equals type
        /// exactly (case-sensitive) and names a file, resolved against the program folder. With no
        /// rows or no match, it falls back to defaultConfigPath.
        /// </summary>
        public static string LoadTypeConfigPath(string type)
        {
            if ((infoList == null) || (infoList.Count <= 0))
            {
                return defaultConfigPath;
            }
            else
            {
                foreach (InOutPutInfo info in infoList)
                {
                    if ((info.OutputFormatExt == type) && (info.ConfigFile != string.Empty) && (info.ConfigFile.Length > 0))
                    {
                        return Environment.CurrentDirectory + "\\" + info.ConfigFile;
                    }
                }

                return defaultConfigPath;
            }
        }

        /// <summary>
        /// Moves the merged dictionary whose Source string equals requestedCulture exactly to the
        /// end of MergedDictionaries; WPF resolves a key from the last merged dictionary that
        /// defines it, so these strings take over. The dictionary must already be merged under that
        /// exact path.
        /// </summary>
        public static void LoadLangage(string requestedCulture)
        {
            List<ResourceDictionary> dictionaryList = new List<ResourceDictionary>();
            foreach (ResourceDictionary dictionary in Application.Current.Resources.MergedDictionaries)
            {
                dictionaryList.Add(dictionary);
            }

            ResourceDictionary resource = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            Application.Current.Resources.MergedDictionaries.Remove(resource);
            Application.Current.Resources.MergedDictionaries.Add(resource);
        }

        /// <summary>
        /// Adds a |Name|extension entry per Filter/Input/Format node and appends extension; to
        /// listFilter[0], ready to join into a file-dialog filter. For Name STEP and text *.stp it
        /// adds |STEP|*.stp and appends *.stp;. The caller must seed element 0, or the first node's
        /// own entry becomes it. A Format without a Name attribute throws.
        /// </summary>
        public static void ReadFilter(string filePath, List<string> listFilter)
        {
            XmlDocument xmldoc = new XmlDocument();
            if (File.Exists(filePath))
            {
                xmldoc.Load(filePath);
            }
            else
            {
                return;
            }

            XmlNodeList nodes1 = xmldoc.SelectNodes("/Filter/Input/Format");
            if (nodes1 != null)
            {
                foreach (XmlNode node in nodes1)
                {
                    string strName = node.Attributes["Name"].Value;
                    string strExt = node.InnerText;
                    listFilter.Add("|" + strName + "|" + strExt);
                    listFilter[0] += strExt + ";";
                }
            }

            XmlNodeList nodes2 = xmldoc.SelectNodes("/Filter/OutPut/Format");
            if (nodes2 != null)
            {
                foreach (XmlNode node in nodes2)
                {
                    string strName = node.Attributes["Name"].Value;
                    string strExt = node.InnerText;
                }
            }
        }
    }

    /// <summary>
    /// Plain holder for one FormatTable element of IxneVanCmd.cfg, filled by loadJson; ConfigFile
    /// ties a format pair to its convert config file.
    /// </summary>
    public class InOutPutInfo
    {
        private string inputFormat;

        private string inputFormatExt;

        private string outputFormat;

        private string outputFormatExt;

        private string configFile;

        private string input;

        private string output;

        public string InputFormat
        {
            get { return this.inputFormat; }
            set { this.inputFormat = value; }
        }

        public string InputFormatExt
        {
            get { return this.inputFormatExt; }
            set { this.inputFormatExt = value; }
        }

        public string OutputFormat
        {
            get { return this.outputFormat; }
            set { this.outputFormat = value; }
        }

        public string OutputFormatExt
        {
            get { return this.outputFormatExt; }
            set { this.outputFormatExt = value; }
        }

        public string ConfigFile
        {
            get { return this.configFile; }
            set { this.configFile = value; }
        }

        public string Input
        {
            get { return this.input; }
            set { this.input = value; }
        }

        public string Output
        {
            get { return this.output; }
            set { this.output = value; }
        }
    }
}
