/*
 * Resolves a tweet's video link by loading it in an embedded Chromium browser and reading the
 * page's frames. The browser sits in its own panel, which is placed on the owner form's
 * VideoBrowserPanel through Invoke on the UI thread. Each time a load finishes,
 * LoadingStateChanged starts GetVideoURL on a background task. GetVideoURL polls frame sources for
 * a video marker and then pulls the URL out by Vine, Facebook or HTML rules. A found result is
 * posted back to the UI thread and handed to the SourceAnalyzed callback together with this
 * instance.
 */
namespace TwitterInAnApp
{
    using CefSharp.WinForms;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    public  class VideoBrowser
    {
        private Panel _videoPanel;
        private ChromiumWebBrowser _videoBrowser;
        private SourceAnalyzed _sourceAnalyzedCallback;
        private TwitterInAnApp _ownerForm;
        private string _videoUrl;
        public string TweetId { get; set; }
        public TwitterInAnApp Owner
        {
            get
            {
                return _ownerForm;
            }
        }

        public VideoBrowser(TwitterInAnApp ownerForm, string tweetId, string videoUrl, SourceAnalyzed analysisCompleted)
        {
            _videoPanel = new Panel();
            _videoBrowser = new ChromiumWebBrowser(videoUrl)
            {
                RequestHandler = new VideoRequestHandler()
            };
            TweetId = tweetId;
            _sourceAnalyzedCallback = analysisCompleted;
            _ownerForm = ownerForm;
            _videoUrl = videoUrl;

            try
            {
                // Controls must be changed on the form's thread, so both additions go through
                // Invoke: the browser goes into its private panel first, then that panel goes onto
                // the owner's panel.
                ownerForm.Invoke(new Action(() =>
                {
                    _videoPanel.Controls.Add(_videoBrowser);
                }));

                ownerForm.Invoke(new Action(() =>
                {
                    ownerForm.VideoBrowserPanel.Controls.Add(_videoPanel);
                }));

                // If either Invoke above throws, this line is never reached, so no load event is
                // handled and no result is ever posted.
                _videoBrowser.LoadingStateChanged += videoBrowser_LoadingStateChanged;
            }
            catch (Exception) { }
        }

        public void Refresh()
        {
            // Reloading fires LoadingStateChanged again, which starts a fresh scrape of the new
            // page.
            _ownerForm.Invoke(new Action(() =>
            {
                _videoBrowser.Load(_videoUrl);
            }));
        }

        /// <summary>
        /// Polls in passes: each pass reads frame sources until one holds "video-display" or
        /// "vine-video-container". After the loop, the last source read is parsed for the URL;
        /// SourceWasFound is set only when a marker was seen.
        /// </summary>
        private async Task<VideoAnalyzer.VideoAnalysisResult> GetVideoURL(ChromiumWebBrowser browser)
        {
            var videoResult = new VideoAnalyzer.VideoAnalysisResult();
            var videoFound = false;
            var finished = false;
            var visitedCount = 0;
            var frameSource = string.Empty;
            var isVine = false;
            var isFacebook = false;

            do
            {
                ++visitedCount;

                try
                {
                    // The first frame with a marker ends this loop, so frameSource keeps that
                    // frame's source; with no match it holds the last frame read.
                    foreach (var frame in browser.GetBrowser().GetFrameIdentifiers())
                    {
                        try
                        {
                            if (!browser.IsDisposed)
                            {
                                frameSource = await browser.GetBrowser().GetFrame(frame).GetSourceAsync();
                            }
                            else
                            {
                                finished = true;
                                frameSource = string.Empty;
                            }
                        }
                        catch (Exception ex)
                        {
                            frameSource = string.Empty;
                        }

                        videoFound = frameSource.IndexOf("video-display") > -1 || 
                                     frameSource.IndexOf("vine-video-container") > -1;
                        
                        if (videoFound)
                        {
                            // Vine is decided from the browser's lower-cased address and Facebook
                            // from an og:video:url meta marker; below, the Vine rules take
                            // priority.
                            isVine = browser.Address.ToLower().Contains("vine");
                            isFacebook = frameSource.IndexOf("og:video:url") > -1;
                            videoResult.SourceWasFound = videoFound;
                            break;
                        }
                    }
                }
                catch (Exception ex) { finished = true; }

                // The pause is skipped when a disposed browser or an error set finished during
                // this pass.
                if (!videoFound && !finished)
                    await Task.Delay(250);

                // This overwrites any earlier finished flag, so the loop ends only on a find or at
                // the 41st pass, after about ten seconds of 250 ms pauses.
                finished = videoFound || visitedCount > 40;
            }
            while (!finished);

            if (!string.IsNullOrEmpty(frameSource))
            {
                if (isVine)
                {
                    var clipPos = frameSource.IndexOf("videoUrl");
                    if (clipPos > -1)
                    {
                        var curSegment = frameSource.Substring(clipPos, frameSource.IndexOf(",", clipPos + 1) - clipPos);
                        curSegment = curSegment.Substring(curSegment.IndexOf("http"));
                        var idx = curSegment.IndexOfAny(new[] { '?', '"' });
                        if(idx > -1)
                        {
                            curSegment = curSegment.Substring(0, idx);
                        }
                        videoResult.VideoUrl = curSegment.Replace(@"\", "");
                        
                    }
                }
                else if(isFacebook)
                {
                    var clipPos = frameSource.IndexOf("og:video:url");
                    var firstQuotePos = frameSource.IndexOf(@"""http", clipPos + 1);
                    var lastQuotePos = frameSource.IndexOf(@"""", firstQuotePos + 1) - 1;
                    videoResult.VideoUrl = frameSource.Substring(firstQuotePos + 1, lastQuotePos - firstQuotePos);
                }
                else
                {
                    HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(frameSource);

                    // Takes the first div whose class contains "video-display" and the src of its
                    // first video element; that element must carry a src attribute.
                    var divs = doc.DocumentNode.Descendants("div").Where(div => div.Attributes["class"] != null && div.Attributes["class"].Value.Contains("video-display"));

                    if (divs.Any())
                    {
                        var div = divs.FirstOrDefault();
                        var video = div.Descendants("video").FirstOrDefault();

                        if (video != null)
                        {
                            videoResult.VideoUrl = video.Attributes["src"].Value;
                        }
                    }
                    doc = null;
                }
            }

            return videoResult;
        }

        /// <summary>
        /// Runs on every loading-state change but acts only once the browser is initialized and not
        /// loading, that is after each completed load.
        /// </summary>
        private async void videoBrowser_LoadingStateChanged(object sender, CefSharp.LoadingStateChangedEventArgs loadingStateChangedEventArgs)
        {
            Func<Task> vBAction = null;

            var browser = sender as ChromiumWebBrowser;
            if (browser != null && !browser.IsDisposed)
            {
                if (browser.IsBrowserInitialized && !browser.IsLoading)
                {
                    if (vBAction == null)
                        vBAction = async () =>
                        {
                            var videoBrowserLoadedResult = await GetVideoURL(browser);

                            if (videoBrowserLoadedResult != null && videoBrowserLoadedResult.SourceWasFound)
                            {
                                // BeginInvoke moves the callback onto the UI thread without making
                                // the background task wait for it; results with no source are
                                // never posted.
                                _ownerForm.BeginInvoke(new Action(() =>
                                {
                                    PostResult(videoBrowserLoadedResult);
                                }));
                            }
                        };

                    Task.Run(vBAction);
                }
            }
        }

        public void PostResult(VideoAnalyzer.VideoAnalysisResult result)
        {
            if (_sourceAnalyzedCallback != null)
            {
                _sourceAnalyzedCallback(this, result);
            }
        }


        public void Dispose()
        {
            try
            {
                // Disposing the panel also disposes its child browser, since WinForms disposes a
                // control's children; exceptions from any step are ignored.
                _ownerForm.Invoke(new Action(() =>
                {
                    if (_videoBrowser.IsLoading)
                    {
                        _videoBrowser.Stop();
                    }
                }));
                _ownerForm.Invoke(new Action(() =>
                {
                    _ownerForm.VideoBrowserPanel.Controls.Remove(_videoPanel);
                }));
                _ownerForm.Invoke(new Action(() =>
                {
                    _videoPanel.Dispose();
                }));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Receives the VideoBrowser that did the lookup, so the handler can read its TweetId.
        /// </summary>
        public delegate void SourceAnalyzed(VideoBrowser sender, VideoAnalyzer.VideoAnalysisResult analysisResult);
    }
}
