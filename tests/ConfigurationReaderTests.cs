/*
 * Checks that ConfigurationReader looks in the ini text given to TestHost.ResetSettings before the
 * application configuration file. It covers app settings, sectioned settings with defaults,
 * connection strings and the list of configured connections, and checks that saving a setting
 * keeps the ini's other keys. Values missing from the ini, such as "config only" and
 * "Server=other", are expected from the configuration file.
 */
using System.IO;
using System.Linq;
using Xunit;
using Reader = ConfigurationReader.ConfigurationReader;

public class ConfigurationReaderTests
{
    /// <summary>
    /// The connection lines hold a second '=' inside the value, as in
    /// main=Server=iniserver;Database=Sales, so only the first '=' can end the name.
    /// </summary>
    private const string Ini =
        "[AppSettings]\r\nShared=from ini\r\n" +
        "[Options]\r\nTheme=dark\r\nSize=3\r\n" +
        "[Connection Strings]\r\nmain=Server=iniserver;Database=Sales\r\nIniOnly=Server=ini2\r\n";

    [Fact]
    public void AppSettingsComeFromTheIniBeforeTheConfigurationFile()
    {
        TestHost.ResetSettings(Ini);

        Assert.Equal("from ini", Reader.GetAppSetting("Shared"));
        Assert.Equal("config only", Reader.GetAppSetting("OnlyInConfigFile"));
        Assert.Null(Reader.GetAppSetting("Nowhere"));
    }

    [Fact]
    public void GetSettingLooksInTheIniThenTheAppSettingsThenTakesTheDefault()
    {
        TestHost.ResetSettings(Ini);

        // Section and key are matched without regard to case: "options" and "THEME" still find
        // Theme=dark.
        Assert.Equal("dark", Reader.GetSetting("options", "THEME", "light"));
        Assert.Equal("config only", Reader.GetSetting("Options", "OnlyInConfigFile", "default"));
        Assert.Equal("default", Reader.GetSetting("Options", "Missing", "default"));
        // With no default given, an empty string is expected although the three-argument call
        // above found "config only".
        Assert.Equal(string.Empty, Reader.GetSetting("Options", "OnlyInConfigFile"));
    }

    [Fact]
    public void ConnectionStringsFallBackToTheConfigurationFile()
    {
        TestHost.ResetSettings(Ini);

        Assert.Equal("Server=iniserver;Database=Sales", Reader.GetConnectionString("Main"));
        Assert.Equal("Server=other", Reader.GetConnectionString("ConfigOnly"));
    }

    [Fact]
    public void ConfiguredConnectionsListTheIniFirstAndKeepItOnANameClash()
    {
        TestHost.ResetSettings(Ini);

        var connections = Reader.GetConfiguredConnections();
        // The ini's two connections come first in their file order and the configuration file's
        // follow; on a name clash the ini's entry is the one kept.
        Assert.Equal(new[] { "main", "IniOnly", "ConfigOnly" }, connections.Select(item => item.ConnectionName));
        Assert.Equal("iniserver", connections[0].ServerName);

        var withLocal = Reader.GetConfiguredConnections(true);
        Assert.Equal("LocalSqlServer", withLocal.Last().ConnectionName);
    }

    [Fact]
    public void ConfiguredConnectionsSkipLinesWithoutANameAndFindTheServerUnderItsUsualSpellings()
    {
        // The comment line has no name and is skipped; the server is read from "Data Source" and
        // from "Server" written with spaces around it.
        TestHost.ResetSettings("[Connection Strings]\r\n; reporting servers\r\n" +
            "warehouse=Data Source=db02;Initial Catalog=Stock\r\nreports=Server = db03 ;Database=Reports\r\n");

        var connections = Reader.GetConfiguredConnections();

        // Only the first two are checked because connections from the configuration file follow
        // them.
        Assert.Equal(new[] { "warehouse", "reports" }, connections.Take(2).Select(item => item.ConnectionName));
        Assert.Equal(new[] { "db02", "db03" }, connections.Take(2).Select(item => item.ServerName));
    }

    [Fact]
    public void SavedSettingsAreReadBackAndTheOtherKeysStay()
    {
        TestHost.ResetSettings(Ini);

        Reader.SaveSetting("Options", "Theme", "light");
        Reader.SaveSetting("Window", "Left", "10");

        Assert.Equal("light", Reader.GetSetting("Options", "Theme"));
        Assert.Equal("3", Reader.GetSetting("Options", "Size"));
        Assert.Equal("10", Reader.GetSetting("Window", "Left"));
        // The file itself must still hold the untouched key after two saves.
        Assert.Contains("Size=3", File.ReadAllLines(TestHost.SettingsFile));
    }
}
