/*
 * Stores user parameters, at present only the download folder, in SViewUser.config in the
 * application base directory. Load creates the file on first run by saving the current values,
 * then reopens it and reads DownLoadModelPath from its appSettings. Save writes the value back and
 * rewrites the whole file. Load must run before Save, because Save uses the configuration objects
 * that Load opens.
 */
using ElviLio.Frame;
using Microsoft.Win32;
using System;
using System.Configuration;
using System.IO;

namespace ElviLio.SViewUser
{
    public class SViewUserParameter
    {
        /// <summary>
        /// The field initializer calls the static getter, so the base directory is cached on first
        /// use.
        /// </summary>
        private string _configPath = GetAppDefaultWorkPath() + "\\SViewUser.config";

        public string DownLoadModelPath
        {
            get { return _downLoadModelPath; }
            set { _downLoadModelPath = value; }
        }
        /// <summary>
        /// Holds the download directory until Load replaces it with the stored value, which is
        /// empty when the key is absent.
        /// </summary>
        private string _downLoadModelPath = UserUtility.DownloadDirectory;

        public string ConfigPath
        {
            get { return _configPath; }
            set { _configPath = value; }
        }
        private Configuration _sviewUserConfiguration;
        private AppSettingsSection _sviewUserSetting;
        private static string appDefaultWorkPath;
        public static string GetAppDefaultWorkPath()
        {
            return appDefaultWorkPath ??
                   (appDefaultWorkPath = AppDomain.CurrentDomain.BaseDirectory);
        }
        public void Load()
        {
            var configFile = new FileInfo(ConfigPath);
            var map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = _configPath;
            // On first run the mapped file does not exist yet; opening it still gives a
            // configuration whose appSettings takes the default path and is saved to create the
            // file.
            if (!configFile.Exists)
            {
                _sviewUserConfiguration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                if (_sviewUserConfiguration.Sections["appSettings"] != null)//程序内有appSettings，作为全局变量
                {
                    _sviewUserSetting = _sviewUserConfiguration.AppSettings;
                }
                Save();
            }
            // Reopened in every case so that the settings reflect what is on disk.
            _sviewUserConfiguration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            if (_sviewUserConfiguration.Sections["appSettings"] != null)//程序内有appSettings，作为全局变量
            {
                _sviewUserSetting = _sviewUserConfiguration.AppSettings;
            }
            LoadSviewUserParameter();
        }

        private void LoadSviewUserParameter()
        {
            DownLoadModelPath = GetString(_sviewUserSetting, "DownLoadModelPath");
        }

        public void Save()
        {
            WriteOptions("DownLoadModelPath", DownLoadModelPath.ToString());

            // Full mode writes all properties, not only the ones that changed.
            _sviewUserConfiguration.Save(ConfigurationSaveMode.Full);
        }

        private void WriteOptions(string keyName, string newValue)
        {
            // Adds the key the first time and overwrites it afterwards, so no duplicate keys
            // arise.
            if (_sviewUserSetting.Settings[keyName] == null)
            {
                _sviewUserSetting.Settings.Add(keyName, newValue);
            }
            else
            {
                _sviewUserSetting.Settings[keyName].Value = newValue;
            }
        }

        private string GetString(AppSettingsSection _sviewFrameSetting, string key)
        {
            // A missing key or a null value gives an empty string rather than null.
            if (_sviewFrameSetting.Settings[key] == null)
            {
                return "";
            }
            else
            {
                return _sviewFrameSetting.Settings[key].Value ?? "";
            }
        }
    }
}
