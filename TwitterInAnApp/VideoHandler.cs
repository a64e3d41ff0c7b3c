/*
 * Resolves and plays tweet videos, keyed by tweet id in the shared VideoAnalyzer.TrackedVideoUrls
 * map. ShowVideo either hands a stored URL straight to the owner form's player or, when the URL
 * still contains "t.co" or "vine" and pre-parsing is off, loads it in an off-screen browser. That
 * browser's callback runs GetVideoUrl on a worker task. GetVideoUrl polls the page frames for a
 * video container and extracts a direct URL. The URL is written back into the shared map under a
 * lock, and then the owner is asked to show the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using OffScreenBrowser;

namespace TwitterInAnApp
{
    public class VideoHandler
    {
        /// <summary>
        /// Holds each off-screen browser until its timeout fires, so a pending page is not dropped
        /// while it loads.
        /// </summary>
        private List<Browser> _offScreenBrowsers = new List<Browser>();

        /// <summary>
        /// Must be set before ShowVideo or an analysis result arrives, since both marshal onto this
        /// form.
        /// </summary>
        public TwitterInAnApp Owner { get; set; }

        public void TrackVideo(object tweetId, string videoUrl)
        {
            VideoAnalyzer.Add(tweetId.ToString(), videoUrl);
        }

        public void TweetRemoved(object tweetId)
        {
            VideoAnalyzer.Remove(tweetId.ToString());
        }

        public void ShowVideo(object tweetId)
        {
            if (VideoAnalyzer.TrackedVideoUrls.ContainsKey(tweetId.ToString()))
            {
                // Go straight to the player when pre-parsing is on or the URL is neither a t.co
                // nor a vine link; otherwise resolve the page first.
                if (Configuration.PreParseVideoURLs || (!VideoAnalyzer.TrackedVideoUrls[tweetId.ToString()].Contains("t.co") &&
                                                        !VideoAnalyzer.TrackedVideoUrls[tweetId.ToString()].Contains("vine")))
                {
                    ParameterizedThreadStart param = Owner.ShowVideoPlayer;
                    // BeginInvoke queues ShowVideoPlayer on the form's UI thread without waiting,
                    // so callers on other threads do not block.
                    Owner.BeginInvoke(param, tweetId);
                }
                else
                {
                    // The id must parse as a long here, so a non-numeric id throws.
                    GetAndDisplayVideo(long.Parse(tweetId.ToString()));
                }
            }
            else
            {
                // Untracked ids are reported to the user rather than resolved, because no URL
                // exists to load yet.
                MessageBox.Show(
                    "Failed to find the selected video URL in the video cache, I may still be extracting the URL from the video page source.  Try clicking again in a few moments.",
                    "Video URL Not Available", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void GetAndDisplayVideo(long tweetId)
        {
            // The tweet id string is passed as the key and comes back to GetVideoAnalysisResult,
            // so the result can be stored under the same entry.
            Browser instance = new Browser(VideoAnalyzer.TrackedVideoUrls[tweetId.ToString()], tweetId.ToString(), GetVideoAnalysisResult);
            instance.OnTimeout += OnBrowserTimeout;

            _offScreenBrowsers.Add(instance);
        }

        private void OnBrowserTimeout(Browser instance)
        {
            _offScreenBrowsers.Remove(instance);
            instance = null;
        }

        private void GetVideoAnalysisResult(IWebBrowser sender, string key)
        {
            // Scraping awaits repeated delays, so it runs on a pool thread instead of the
            // browser's callback thread.
            Task.Run(async () =>
            {
                VideoAnalyzer.VideoAnalysisResult result = await GetVideoUrl(sender);
                if (result.SourceWasFound)
                {
                    // The map is written from this worker thread, so writes take a lock on the map
                    // itself.
                    lock (VideoAnalyzer.TrackedVideoUrls)
                    {
                        // Overwrites the shortened or page URL with the extracted direct URL, so
                        // later ShowVideo calls for this id can take the player path directly.
                        VideoAnalyzer.TrackedVideoUrls[key] = result.VideoUrl;
                    }
                    ParameterizedThreadStart param = Owner.ShowVideoPlayer;
                    Owner.BeginInvoke(param, key);
                }
            });
        }

        /// <summary>
        /// Returns a result with SourceWasFound false when the browser is uninitialized or still
        /// loading, or when no video marker appears in time.
        /// </summary>
        public static async Task<VideoAnalyzer.VideoAnalysisResult> GetVideoUrl(IWebBrowser browser)
        {
            VideoAnalyzer.VideoAnalysisResult result = new VideoAnalyzer.VideoAnalysisResult();
            if (browser.IsBrowserInitialized && !browser.IsLoading)
            {
                bool found = false;
                bool finished = false;
                string html = string.Empty;
                int triesCount = 0;
                bool isVineSrc = false;
                bool isOgTag = false;
                // Each pass scans every frame. An unsuccessful pass waits 250 ms, and the loop
                // stops after 41 passes, about ten seconds.
                while (!found && !finished)
                {
                    triesCount++;
                    try
                    {
                        foreach (long id in browser.GetBrowser().GetFrameIdentifiers())
                        {
                            try
                            {
                                html = await browser.GetBrowser().GetFrame(id).GetSourceAsync();
                            }
                            catch (Exception exc)
                            {
                                // A frame whose source cannot be read is treated as empty and the
                                // scan moves on.
                                html = string.Empty;
                            }

                            found = html.IndexOf("video-display") > -1 || html.IndexOf("vine-video-container") > -1;
                            if (found)
                            {
                                isVineSrc = browser.Address.ToLower().Contains("vine");
                                isOgTag = html.IndexOf("og:video:url") > -1;
                                result.SourceWasFound = found;
                                break;
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Skips this pass's delay; the recomputation below still decides whether
                        // polling goes on.
                        finished = true;
                    }
                    if (!found && !finished)
                    {
                        await Task.Delay(250);
                    }
                    finished = found || triesCount > 40;
                    if (finished)
                    {
                        // Extraction also runs after a timeout, using the last frame read; both
                        // flags are then false, so the div-based branch is used.
                        if (!string.IsNullOrEmpty(html))
                        {
                            if (isVineSrc)
                            {
                                // The value runs from "videoUrl" to the next comma. It is trimmed
                                // to start at "http" and cut before any '?' or quote, and its JSON
                                // backslash escapes are stripped.
                                int start = html.IndexOf("videoUrl");
                                if (start > -1)
                                {
                                    string videoUrl = html.Substring(start, html.IndexOf(",", start + 1) - start);
                                    videoUrl = videoUrl.Substring(videoUrl.IndexOf("http"));
                                    int idx = videoUrl.IndexOfAny(new[] { '?', '"' });
                                    if (idx > -1)
                                    {
                                        videoUrl = videoUrl.Substring(0, idx);
                                    }
                                    result.VideoUrl = videoUrl.Replace("\\", "");
                                }
                            }
                            else if (isOgTag)
                            {
                                int start = html.IndexOf("og:video:url");
                                int startPoint = html.IndexOf("\"http", start + 1);
                                // endPoint is one before the closing quote. With the opening quote
                                // at 10 and the closing quote at 30, the Substring reads 19
                                // characters from 11 through 29, which excludes both quotes.
                                int endPoint = html.IndexOf("\"", startPoint + 1) - 1;
                                result.VideoUrl = html.Substring(startPoint + 1, endPoint - startPoint);
                            }
                            else
                            {
                                // Fallback: the src of the first video element inside the first
                                // div whose class contains "video-display".
                                HtmlDocument doc = new HtmlDocument();
                                doc.LoadHtml(html);
                                IEnumerable<HtmlNode> list = doc.DocumentNode
                                        .Descendants("div")
                                        .Where(div => div.Attributes["class"] != null
                                            && div.Attributes["class"].Value.Contains("video-display"));
                                if (list.Any())
                                {
                                    HtmlNode videoNode = list.FirstOrDefault();
                                    HtmlNode node = videoNode.Descendants("video")
                                        .FirstOrDefault();
                                    if (node != null)
                                    {
                                        result.VideoUrl = node.Attributes["src"].Value;
                                    }
                                }
                                doc = null;
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
