/*
 * Reads settings and connection strings for one application, looking first in a Settings.INI file
 * under the user's Documents folder in a subfolder named after the application, then in the
 * application's configuration file. Initialize must run before any other call, because every INI
 * path is built from the stored application name. Each reader rebuilds that path, creates the
 * folder when it is missing, opens a fresh IniFile and asks it for one value or a whole section.
 * GetConfiguredConnections merges both sources into one list in which the INI entry wins when a
 * name appears in both, and SaveSetting writes a value back to the same INI file.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ConfigurationReader
{
public static class ConfigurationReader
{
    /// <summary>
    /// One key/value entry of an INI section; both properties stay null when the raw entry has no
    /// '=' after its first character.
    /// </summary>
    public class IniSetting 
    { 
      public string SettingKey { get; set; } 
      public string SettingValue { get; set; } 
    }

    public class ConfiguredConnectionString
    {
      /// <summary>
      /// The connection name is stored apart from settings.Name, so callers may pass any label.
      /// </summary>
      public ConfiguredConnectionString(ConnectionStringSettings settings, string connectionName)
      {
        ConnectionName = connectionName;
        ConnectionString = settings;
      }
      public string ConnectionName { get; set; }
      public ConnectionStringSettings ConnectionString { get; set; }


      private string _serverName = string.Empty;
      /// <summary>
      /// Derived lazily from the connection string and cached only once a non-empty value is found,
      /// so an empty result makes the next read parse the string again.
      /// </summary>
      public string ServerName
      {
        get
        {
          if (string.IsNullOrEmpty(_serverName))
          {
            if (ConnectionString != null)
            {
              string conStr = ConnectionString.ConnectionString;
              // Splits into name=value pairs and takes the value of the first pair whose name is
              // "server" or "datasource", compared in lower case with spaces ignored; for example
              // "Server=db01;Database=Sales" and "Data Source = db01" yield "db01".
              foreach ( string item in conStr.Split(';'))
              {
                string[] definitionArray = item.Split('=');
                string definitionName = definitionArray[definitionArray.GetLowerBound(0)].Replace(" ", string.Empty).ToLower();
                if (definitionName == "server" || definitionName == "datasource")
                {
                  // The last element is taken as the value, trimmed, so a pair such as "server=a=b"
                  // yields "b".
                  _serverName = definitionArray[definitionArray.GetUpperBound(0)].Trim();
                  break;
                }

              }
            }
          }
          return _serverName;
        }
      }
    }

    /// <summary>
    /// Null until Initialize runs, and then part of every INI path built below.
    /// </summary>
    private static string _applicationName;
    
    public static void Initialize(string applicationName)
    {
      _applicationName = applicationName;
    }

    /// <summary>
    /// INI entries come first, so a connection defined in both sources keeps the INI value; names
    /// are compared case-insensitively, and within each source only the first entry with a given
    /// name is kept.
    /// </summary>
    public static List<ConfiguredConnectionString> GetConfiguredConnections(bool includeLocalSqlConnection = false)
    {
      List<ConfiguredConnectionString> configurationList = new List<ConfiguredConnectionString>();

      List<IniSetting> iniSettings = getSettingsFromIniSection("Connection Strings");
      foreach(IniSetting setting in iniSettings.Where(item => item.SettingKey != null))
      {
        if (configurationList.FirstOrDefault(item => item.ConnectionName.ToLower() == setting.SettingKey.ToLower()) == null)
        {
          ConnectionStringSettings config = new ConnectionStringSettings(setting.SettingKey, setting.SettingValue);
          ConfiguredConnectionString configured = new ConfiguredConnectionString(config, setting.SettingKey);
          configurationList.Add(configured);
        }
      }
      foreach (ConnectionStringSettings availableConnectionString in ConfigurationManager.ConnectionStrings)
      {
        // The "localsqlserver" entry, matched in any case, is listed only when
        // includeLocalSqlConnection is true; every other name is always listed.
        bool showThis = ((availableConnectionString.Name.ToLower() == "localsqlserver" && includeLocalSqlConnection) ||
          (availableConnectionString.Name.ToLower() != "localsqlserver"));
        if (showThis)
        {
          if (configurationList.FirstOrDefault(item => item.ConnectionName.ToLower() == availableConnectionString.Name.ToLower()) == null)
          {
            ConfiguredConnectionString configured = new ConfiguredConnectionString(availableConnectionString, availableConnectionString.Name);
            configurationList.Add(configured);
          }
        }

      }

      return configurationList;
    }
    private static List<IniSetting> getSettingsFromIniSection(string sectionName)
    {
      // Builds Documents\<application name>\Settings.INI, the same path used by every other INI
      // method here.
      string iniFileName = string.Format(@"{0}\{1}\Settings.INI", 
        Environment.GetFolderPath(Environment.SpecialFolder.Personal), _applicationName);
      // The folder is created before IniFile is constructed, so reading never starts without the
      // directory in place.
      if (!System.IO.Directory.Exists(new FileInfo(iniFileName).Directory.FullName))
      {
        System.IO.Directory.CreateDirectory(new FileInfo(iniFileName).Directory.FullName);
      }
      IniFile iniFile = new IniFile(iniFileName);
      
      List<string> nextLevel = iniFile.GetAllSettingsInSection(sectionName);
      List<IniSetting> settingsList = new List<IniSetting>();

      
      foreach(string setting in nextLevel)
      {
        IniSetting iniSetting = new IniSetting();
        // Splits at the first '=' only, so "Main=Server=x;Database=y" gives the key "Main" and the
        // value "Server=x;Database=y".
        if (setting.IndexOf('=') > 0)
        {
          iniSetting.SettingKey = setting.Substring(0, setting.IndexOf('='));
          iniSetting.SettingValue = setting.Substring(setting.IndexOf('=') + 1);
        }
        settingsList.Add(iniSetting);
      }

      return settingsList;
    }

    private static ConnectionStringSettings getConnectionStringSettingsFromKey(string configKey)
    {
      ConnectionStringSettings result = ConfigurationManager.ConnectionStrings[configKey];
      return result;
    }

    /// <summary>
    /// get the connection string when no name is specified.
    /// </summary>
    /// <returns></returns>
    public static string GetConnectionString()
    {
      return GetConnectionString(string.Empty);
    }

    /// <summary>
    /// Only a null or empty INI value lets the configuration file's entry be used, and the result
    /// stays empty when neither source yields one.
    /// </summary>
    public static string GetConnectionString(string ConnectionName)
    {
      string result = string.Empty;

      // get the connect string out of the ini file first:
      result = GetConnectionStringFromIniFile(ConnectionName);
      if (string.IsNullOrEmpty(result))
      {
        ConnectionStringSettings connectionString = getConnectionStringSettingsFromKey(ConnectionName);
        if (connectionString != null)
        {
          try
          {
            result = connectionString.ConnectionString;
          }
          catch (Exception)
          {
            //do nothing
          }
        }
      }
      return result;
    }

    private static string GetConnectionStringFromIniFile(string connectionName)
    {
      string iniFileName =  string.Format(@"{0}\{1}\Settings.INI", 
        Environment.GetFolderPath(Environment.SpecialFolder.Personal), _applicationName);
      string result = string.Empty;
      if (!System.IO.Directory.Exists(new FileInfo(iniFileName).Directory.FullName))
      {
        System.IO.Directory.CreateDirectory(new FileInfo(iniFileName).Directory.FullName);
      }
      IniFile iniFile = new IniFile(iniFileName);
      // Passes an empty string as the default for a missing key, which GetConnectionString treats
      // as "look in the configuration file next".
      result = iniFile.GetValue("Connection Strings", connectionName, string.Empty);
      iniFile = null;
      return result;
    }
    /// <summary>
    /// Get Application Setting from ini file with setting in section given.
    /// </summary>
    /// <param name="sectionName">The name of the section like [General]</param>
    /// <param name="settingName">setting name = setting value</param>
    /// <returns></returns>
    private static string GetSettingFromIniFile(string sectionName, string settingName)
    {
      string iniFileName = string.Format(@"{0}\{1}\Settings.INI",
        Environment.GetFolderPath(Environment.SpecialFolder.Personal), _applicationName);
      string result = string.Empty;
      if (!System.IO.Directory.Exists(new FileInfo(iniFileName).Directory.FullName))
      {
        System.IO.Directory.CreateDirectory(new FileInfo(iniFileName).Directory.FullName);
      }
      IniFile iniFile = new IniFile(iniFileName);
      result = iniFile.GetValue(sectionName, settingName, string.Empty);
      iniFile = null;
      return result;
    }
    /// <summary>
    /// Reads the INI [AppSettings] section first and falls back to the configuration file's
    /// appSettings, so the result is null when neither source has the key.
    /// </summary>
    public static string GetAppSetting(string settingName)
    {
      string result = GetSettingFromIniFile("AppSettings", settingName);
      if (string.IsNullOrEmpty(result))
      {
        result = ConfigurationManager.AppSettings[settingName];
      }
      return result;
    }

    /// <summary>
    /// Unlike the other getters, this one reads only the INI file and never falls back to the
    /// configuration file.
    /// </summary>
    public static string GetSetting(string sectionName, string settingName)
    {
      return GetSettingFromIniFile(sectionName, settingName);
    }

    /// <summary>
    /// Looks in three places in order: the INI section, then appSettings under the same setting
    /// name with the section ignored, then defaultValue.
    /// </summary>
    public static string GetSetting(string sectionName, string settingName, string defaultValue)
    {
      string result = GetSettingFromIniFile(sectionName, settingName);
      if (string.IsNullOrEmpty(result))
      {
        result = ConfigurationManager.AppSettings[settingName];
      }
      if (string.IsNullOrEmpty(result))
      {
        result = defaultValue;
      }
      return result;

    }

    /// <summary>
    /// Writes to the same per-user INI file that the getters read; Flush is called straight after
    /// the write, so the value is pushed to the file before this method returns.
    /// </summary>
    public static void SaveSetting(string sectionName, string settingName, string settingValue)
    {
      string iniFileName = string.Format(@"{0}\{1}\Settings.INI",
        Environment.GetFolderPath(Environment.SpecialFolder.Personal), _applicationName);
      if (!System.IO.Directory.Exists(new FileInfo(iniFileName).Directory.FullName))
      {
        System.IO.Directory.CreateDirectory(new FileInfo(iniFileName).Directory.FullName);
      }
      IniFile iniFile = new IniFile(iniFileName);
      iniFile.WriteString(sectionName, settingName, settingValue);
      iniFile.Flush();
    }

}
}
