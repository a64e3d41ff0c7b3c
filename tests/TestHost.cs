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
/// libGdi32.so, becomes the entry assembly (Mono sets it on the first ExecuteAssembly); a run starts
/// from an empty test home (test.runsettings gives it) and each test from an empty settings folder.
/// </summary>
public static class TestHost
{
    public static void Main() { }

    static TestHost()
    {
        // A run starts from an empty test home; the guard keeps any other home untouched
        if (Home.Contains("twitterinanapp-test-home") && Directory.Exists(Home))
        {
            Directory.Delete(Home, true);
        }
        Directory.CreateDirectory(Home);

        if (Assembly.GetEntryAssembly() == null)
        {
            AppDomain.CurrentDomain.ExecuteAssembly(typeof(TestHost).Assembly.Location);
        }
    }

    public static string OutputFolder
    {
        get { return AppDomain.CurrentDomain.BaseDirectory; }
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

    public static object Invoke(object instance, string method, params object[] arguments)
    {
        return instance.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(instance, arguments);
    }
}

/// <summary>
/// Serves the pages it is given, by path, at http://127.0.0.1:port/ until it is disposed.
/// </summary>
public sealed class LocalServer : IDisposable
{
    private readonly System.Net.HttpListener _listener = new System.Net.HttpListener();
    private readonly Dictionary<string, byte[]> _pages = new Dictionary<string, byte[]>();

    public LocalServer()
    {
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        Origin = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _listener.Prefixes.Add(Origin + "/");
        _listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public string Origin { get; private set; }

    public void Set(string path, string text)
    {
        Set(path, System.Text.Encoding.UTF8.GetBytes(text));
    }

    public void Set(string path, byte[] body)
    {
        lock (_pages)
        {
            _pages[path] = body;
        }
    }

    private void Serve()
    {
        while (true)
        {
            System.Net.HttpListenerContext context;
            try
            {
                context = _listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            byte[] body;
            lock (_pages)
            {
                _pages.TryGetValue(context.Request.Url.AbsolutePath, out body);
            }
            if (body == null)
            {
                context.Response.StatusCode = 404;
            }
            else
            {
                string extension = Path.GetExtension(context.Request.Url.AbsolutePath);
                context.Response.ContentType = extension == ".png" ? "image/png" : extension == ".zip" ? "application/zip" : "text/html";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        _listener.Close();
    }
}
