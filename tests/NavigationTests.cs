/*
 * Checks the browser handlers: which navigations RequestHandler lets through and which resource
 * loads it cancels, that DownloadHandler saves a served file under its suggested name, and that
 * CustomSchemeHandlerFactory serves files from the output folder. Requests are plain CefSharp
 * Request objects carrying only a URL.
 */
using System.IO;
using CefSharp;
using TwitterInAnApp;
using Xunit;
using HiddenBrowser = CefSharp.OffScreen.ChromiumWebBrowser;

public class NavigationTests
{
    private static IRequest Request(string url)
    {
        return new Request { Url = url };
    }

    [Fact]
    public void AllowedSitesLoadWhileOtherSchemesAndTheCustomStylesheetAreCancelled()
    {
        TestHost.ResetSettings();
        var handler = new RequestHandler();
        IBrowser browser = new HiddenBrowser("", null, null, false).GetBrowser();

        foreach (string url in new[] { "https://tweetdeck.twitter.com/", "https://twitter.com/someone", "https://pbs.twimg.com/media/a.png", "https://m.facebook.com/" })
        {
            // OnBeforeBrowse returns true to cancel in CefSharp, so false means each of these
            // sites loads.
            Assert.False(handler.OnBeforeBrowse(null, browser, null, Request(url), false));
        }
        Assert.True(handler.OnBeforeBrowse(null, browser, null, Request("ftp://example.org/file.txt"), false));

        Assert.Equal(CefReturnValue.Cancel, handler.OnBeforeResourceLoad(null, browser, null, Request("file://twitterinanappcustom.css"), null));
        Assert.Equal(CefReturnValue.Continue, handler.OnBeforeResourceLoad(null, browser, null, Request("https://tweetdeck.twitter.com/app.css"), null));
    }

    [Fact]
    public void ADownloadContinuesUnderItsSuggestedFileName()
    {
        TestHost.ResetSettings();
        string target = Path.Combine(TestHost.Home, "Downloads", "report.zip");

        using (var server = new LocalServer())
        {
            server.Set("/files/report.zip", new byte[] { 80, 75, 5, 6 });
            var browser = new HiddenBrowser("", null, null, false) { DownloadHandler = new DownloadHandler() };
            browser.Load(server.Origin + "/files/report.zip");

            // The download finishes in the background, so the test polls for the file before
            // reading it.
            Assert.True(TestHost.WaitFor(() => File.Exists(target)));
        }
        // The bytes are compared after the server is disposed, against the exact payload it
        // served.
        Assert.Equal(new byte[] { 80, 75, 5, 6 }, File.ReadAllBytes(target));
    }

    [Fact]
    public void TheCustomSchemeServesFilesOfTheApplicationFolder()
    {
        File.WriteAllText(Path.Combine(TestHost.OutputFolder, "customtest.css"), "body { color: red; }");
        var factory = new CustomSchemeHandlerFactory();

        IResourceHandler found = factory.Create(null, null, "custom", Request("custom://customtest.css"));
        // The handler's MIME type follows the .css extension of the requested file.
        Assert.Equal("text/css", found.MimeType);
        using (var reader = new StreamReader(found.Stream))
        {
            Assert.Equal("body { color: red; }", reader.ReadToEnd());
        }

        // A file that does not exist gives null rather than a handler.
        Assert.Null(factory.Create(null, null, "custom", Request("custom://missing.css")));
    }
}
