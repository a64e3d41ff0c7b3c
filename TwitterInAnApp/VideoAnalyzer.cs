/*
 * Keeps a map from tweet id to a playable video URL, filling it either straight away or after a
 * page-based lookup. Add stores the given URL directly unless it contains "t.co" or "vine" and
 * Configuration.PreParseVideoURLs is on. In that case a Browser is created for the tweet and kept
 * in TrackingQueue until its callback fires. GetVideoAnalysisResult then gets the resolved URL
 * from VideoHandler, records it if one was found, and drops the pending entry. A lock on
 * TrackedVideoUrls guards both dictionaries.
 */
namespace TwitterInAnApp
{
    using CefSharp;
    using OffScreenBrowser;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public static class VideoAnalyzer
    {
        private static TwitterInAnApp _ownerForm;
        /// <summary>
        /// Keyed by tweet id; every write to this map and to TrackingQueue in this class happens
        /// inside a lock on this dictionary.
        /// </summary>
        public static Dictionary<string, string> TrackedVideoUrls = new Dictionary<string, string>();
        /// <summary>
        /// Tweets whose URL is still being resolved; the Browser stays referenced here until the
        /// callback removes it.
        /// </summary>
        private static readonly Dictionary<string, Browser> TrackingQueue = new Dictionary<string, Browser>();

        public static void Initialize(TwitterInAnApp owner)
        {
            _ownerForm = owner;
        }

        public static void Add(string tweetId, string videoUrl)
        {
            lock (TrackedVideoUrls)
            {
                // An id already in either map is skipped, so a repeated Add for the same tweet
                // neither overwrites the entry nor starts a second lookup.
                if (!TrackedVideoUrls.ContainsKey(tweetId) && !TrackingQueue.ContainsKey(tweetId))
                {
                    if ((videoUrl.Contains("t.co") || videoUrl.Contains(@"vine")) && Configuration.PreParseVideoURLs)
                    {
                        TrackingQueue.Add(tweetId, new Browser(videoUrl, tweetId, GetVideoAnalysisResult));
                    }
                    else
                    {
                        TrackedVideoUrls.Add(tweetId, videoUrl);
                    }
                }
            }
        }

        private static async void GetVideoAnalysisResult(IWebBrowser sender, string key)
        {
            // The lookup runs on a thread-pool task, and only the lock below orders it against Add
            // and Remove.
            Task.Run(async () =>
            {
                VideoAnalysisResult curVideoResult = await VideoHandler.GetVideoUrl(sender);

                lock (TrackedVideoUrls)
                {
                    if (curVideoResult.SourceWasFound)
                    {
                        // If Remove ran during the lookup and Add then stored the id directly, the
                        // key already exists here; this check keeps Add from throwing on a
                        // duplicate key.
                        if (!TrackedVideoUrls.ContainsKey(key))
                        {
                            TrackedVideoUrls.Add(key, curVideoResult.VideoUrl);
                        }
                    }

                    // The id is dropped whether or not a source was found, so after a failed
                    // lookup the tweet is in neither map and a later Add can try again.
                    TrackingQueue.Remove(key);
                }
            });
        }

        public static void Remove(string tweetId)
        {
            // A pending lookup is not stopped by this, and if it later finds a source it adds the
            // id back.
            lock (TrackedVideoUrls)
            {
                if (TrackingQueue.ContainsKey(tweetId))
                {
                    TrackingQueue.Remove(tweetId);
                }

                if (TrackedVideoUrls.ContainsKey(tweetId))
                {
                    TrackedVideoUrls.Remove(tweetId);
                }
            }
        }

        public class VideoAnalysisResult
        {
            internal bool SourceWasFound { get; set; }
            internal string VideoUrl { get; set; }
        }
    }
}
