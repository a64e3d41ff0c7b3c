/*
 * Checks that ColumnAnalyzer.PurgeTwitterContent sends exactly one purge script naming the oldest
 * keys of an over-long column, and nothing for message or detail columns. Each test sets the
 * limit, builds the markup by hand and captures the scripts the call sends.
 */
using System.Linq;
using TwitterInAnApp;
using Xunit;
using HiddenBrowser = CefSharp.OffScreen.ChromiumWebBrowser;

public class ColumnAnalyzerTests
{
    /// <summary>
    /// Keys run newest first in document order, so Articles(5) gives k5, k4, k3, k2, k1.
    /// </summary>
    private static string Articles(int count)
    {
        return string.Concat(Enumerable.Range(1, count).Reverse().Select(key => string.Format("<article data-key='k{0}'></article>", key)));
    }

    [Fact]
    public void APlainColumnPurgesExactlyTheOldestKeysPastTheLimit()
    {
        Configuration.AutoPurgeTweets = 3;
        var browser = new HiddenBrowser("", null, null, false);
        string page = "<section class='js-column'><h1 class='column-title'>Home</h1>" + Articles(5) + "</section>";

        var scripts = TestHost.CaptureScripts(() => ColumnAnalyzer.PurgeTwitterContent(browser, page));

        var script = Assert.Single(scripts);
        // With a limit of 3, k5 to k3 stay and the two past it, k1 and k2, are listed oldest
        // first.
        Assert.Contains("$.each(['k1', 'k2'], function()", script);
    }

    [Fact]
    public void AnArticleWithoutAKeyIsPassedOverAndTheOthersArePurged()
    {
        Configuration.AutoPurgeTweets = 3;
        var browser = new HiddenBrowser("", null, null, false);
        // The keyless article comes last, past the limit, yet the expected list is unchanged.
        string page = "<section class='js-column'><h1 class='column-title'>Home</h1>" + Articles(5) + "<article></article></section>";

        var script = Assert.Single(TestHost.CaptureScripts(() => ColumnAnalyzer.PurgeTwitterContent(browser, page)));

        Assert.Contains("$.each(['k1', 'k2'], function()", script);
    }

    [Fact]
    public void MessageAndDetailColumnsAreLeftAlone()
    {
        Configuration.AutoPurgeTweets = 3;
        var browser = new HiddenBrowser("", null, null, false);
        // The first column is marked as messages by its heading class and the second holds a
        // detail container, so neither is purged despite five articles.
        string page = "<section class='js-column'><h1 class='column-title messages'>Messages</h1>" + Articles(5) + "</section>" +
            "<section class='js-column'><h1>Detail</h1><div class='js-column-detail'><div class='js-detail-container'></div></div>" + Articles(5) + "</section>";

        Assert.Empty(TestHost.CaptureScripts(() => ColumnAnalyzer.PurgeTwitterContent(browser, page)));
    }
}
