using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TwitterInAnApp;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Makes the test process look like the program's own: the test assembly, built next to Images and
/// libGdi32.so, becomes the entry assembly (Mono sets it on the first ExecuteAssembly), and each test
/// starts from an empty settings folder in the test home that test.runsettings gives.
/// </summary>
public static class TestHost
{
    public static void Main() { }

    static TestHost()
    {
        if (Assembly.GetEntryAssembly() == null)
        {
            AppDomain.CurrentDomain.ExecuteAssembly(typeof(TestHost).Assembly.Location);
        }
    }

    public static string Home
    {
        get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal); }
    }

    public static string SettingsFile
    {
        get { return Path.Combine(Home, "TwitterInAnApp", "Settings.INI"); }
    }

    /// <summary>
    /// Deletes the settings folder (writing the given INI text in its place), and forgets the stored
    /// column keys and the notifications.
    /// </summary>
    public static void ResetSettings(string iniText = null)
    {
        string folder = Path.GetDirectoryName(SettingsFile);
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
        if (iniText != null)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(SettingsFile, iniText);
        }
        var tracked = (Dictionary<string, string>)typeof(Configuration)
            .GetField("_trackedNotificationContainers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        tracked.Clear();
        NotificationParser.Notifications = new List<NotificationParser.Notification>();
        ConfigurationReader.ConfigurationReader.Initialize("TwitterInAnApp");
    }

    /// <summary>
    /// Pumps the thread's messages until the condition holds or the time is up.
    /// </summary>
    public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
        while (!condition())
        {
            if (DateTime.Now > end)
            {
                return false;
            }
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return true;
    }

    /// <summary>
    /// The scripts that the browser stand-in printed while the action ran.
    /// </summary>
    public static List<string> CaptureScripts(Action action)
    {
        TextWriter original = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(original);
        }
        return output.ToString().Split('\n').Where(line => line.StartsWith("script: ")).ToList();
    }

    public static object GetField(object instance, string name)
    {
        return instance.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(instance);
    }
}
