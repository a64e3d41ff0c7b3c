/*
 * Checks how video links are found and kept. GetVideoUrl reads a clip from a page's video element
 * or from its og:video:url meta tag, and OffScreenBrowser hands its key and the loaded page to a
 * callback. VideoAnalyzer stores direct links at once but resolves short links through a page that
 * LocalServer serves. One test adds links from two threads at once and checks that none are lost,
 * and the last shows VideoPlayer switching between a loading image and a clip.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CefSharp;
using TwitterInAnApp;
using Xunit;
using HiddenBrowser = CefSharp.OffScreen.ChromiumWebBrowser;

public class VideoTests
{
    private const string VideoPage = "<html><body><div class='video-display'><video src='https://video.twimg.com/clip.mp4'></video></div></body></html>";

    private static string PageFile(string name, string html)
    {
        string folder = Path.Combine(TestHost.Home, "pages");
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, html);
        return new Uri(path).AbsoluteUri;
    }

    private static string VideoUrl(IWebBrowser browser)
    {
        // Waits, for up to WaitFor's default of 5 seconds, for the page to finish loading, then
        // blocks on the analysis task and reads its non-public VideoUrl property by reflection.
        Assert.True(TestHost.WaitFor(() => browser.IsBrowserInitialized && !browser.IsLoading));
        VideoAnalyzer.VideoAnalysisResult result = VideoHandler.GetVideoUrl(browser).Result;
        return (string)typeof(VideoAnalyzer.VideoAnalysisResult).GetProperty("VideoUrl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(result);
    }

    [Fact]
    public void GetVideoUrlFindsTheVideoSourceOrTheOgVideoUrlOfAPage()
    {
        TestHost.ResetSettings();

        Assert.Equal("https://video.twimg.com/clip.mp4", VideoUrl(new HiddenBrowser(PageFile("display.html", VideoPage), null, null, true)));

        // This page has no video element, so the expected URL can only come from the meta tag.
        string ogPage = "<html><head><meta property=\"og:video:url\" content=\"https://video.example.org/og.mp4\"></head><body><div class='video-display'></div></body></html>";
        Assert.Equal("https://video.example.org/og.mp4", VideoUrl(new HiddenBrowser(PageFile("og.html", ogPage), null, null, true)));
    }

    [Fact]
    public void TheOffScreenBrowserHandsOnItsKeyAndTheLoadedPage()
    {
        TestHost.ResetSettings();
        string loadedKey = null, loadedSource = null;

        new OffScreenBrowser.Browser(PageFile("display.html", VideoPage), "tweet-1", (sender, key) =>
        {
            // The source is read before the key is stored, so once the wait below sees the key,
            // the source is already set.
            loadedSource = sender.GetMainFrame().GetSourceAsync().Result;
            loadedKey = key;
        });

        Assert.True(TestHost.WaitFor(() => loadedKey != null));
        Assert.Equal("tweet-1", loadedKey);
        Assert.Equal(VideoPage, loadedSource);
    }

    [Fact]
    public void TheAnalyzerKeepsDirectUrlsAndAnalysesShortLinksOffScreen()
    {
        TestHost.ResetSettings();
        VideoAnalyzer.Add("101", "https://video.twimg.com/direct.mp4");
        Assert.Equal("https://video.twimg.com/direct.mp4", VideoAnalyzer.TrackedVideoUrls["101"]);
        VideoAnalyzer.Remove("101");
        Assert.False(VideoAnalyzer.TrackedVideoUrls.ContainsKey("101"));

        using (var server = new LocalServer())
        {
            server.Set("/t.co/clip", VideoPage);
            // The local server's origin goes into this variable, and the test expects the short
            // link to resolve through the page registered at /t.co/clip.
            Environment.SetEnvironmentVariable("CEFSHARP_STUB_ORIGIN", server.Origin);
            Configuration.PreParseVideoURLs = true;
            try
            {
                VideoAnalyzer.Add("102", "https://t.co/clip");
                Assert.True(TestHost.WaitFor(() => VideoAnalyzer.TrackedVideoUrls.ContainsKey("102")));
                Assert.Equal("https://video.twimg.com/clip.mp4", VideoAnalyzer.TrackedVideoUrls["102"]);
            }
            finally
            {
                // Restored in finally, so later tests run with pre-parsing off and no origin set.
                Configuration.PreParseVideoURLs = false;
                Environment.SetEnvironmentVariable("CEFSHARP_STUB_ORIGIN", null);
            }
        }
    }

    [Fact]
    public void VideosTrackedFromTwoThreadsAtOnceAreAllKept()
    {
        // 40000 keys are split into two halves of 20000, each added by its own task; all 40000
        // must be present once both tasks finish within 10 seconds.
        var keys = Enumerable.Range(0, 40000).Select(index => "tweet-" + index).ToArray();
        var trackers = new[] { keys.Take(20000), keys.Skip(20000) }.Select(part => Task.Run(() =>
        {
            foreach (string key in part)
            {
                VideoAnalyzer.Add(key, "https://video.twimg.com/clip.mp4");
            }
        })).ToArray();

        Assert.True(Task.WaitAll(trackers, 10000));
        Assert.Equal(keys.Length, keys.Count(VideoAnalyzer.TrackedVideoUrls.ContainsKey));
        // Removes every key so that later tests start without them.
        Array.ForEach(keys, VideoAnalyzer.Remove);
    }

    [Fact]
    public void ThePlayerShowsTheClipOrTheLoadingImage()
    {
        TestHost.ResetSettings();
        using (var owner = new System.Windows.Forms.Form())
        using (var player = new VideoPlayer())
        {
            owner.Show();
            var media = (AxWMPLib.AxWindowsMediaPlayer)TestHost.GetField(player, "mediaPlayer");

            // An empty address is expected to show Images/loading.gif from the output folder
            // instead of a clip.
            player.Show(owner, string.Empty);
            Assert.True(player.Visible);
            Assert.Equal(Path.Combine(TestHost.OutputFolder, "Images\\loading.gif"), media.URL);

            player.Show(owner, "https://video.twimg.com/clip.mp4");
            Assert.Equal("https://video.twimg.com/clip.mp4", media.URL);
            Assert.True(media.stretchToFit);
        }
    }
}
