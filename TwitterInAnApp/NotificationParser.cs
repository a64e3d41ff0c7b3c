/*
 * Finds new notifications in a page's HTML by parsing it with HtmlAgilityPack and scanning
 * notification columns for article elements. Each of the two public checks picks its columns,
 * hands each one to a per-column parser and reports whether the shared static list grew. The
 * per-column parsers compare article keys against the last key stored for that column through
 * Configuration.NotificationsTracker. They collect newer articles until they reach the stored one,
 * then store the newest key. A column seen for the first time only records its key and reports
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using HtmlAgilityPack;

namespace TwitterInAnApp
{
    /// <summary>
    ///     Analysis of pageSource to determine if new Twitter notifications have arrived.
    /// </summary>
    public static class NotificationParser
    {
        /// <summary>
        /// One alert found in a parsed column: the article's inner HTML, its key and kind, and a
        /// timestamp in milliseconds since the Unix epoch. The timestamp comes from the article's
        /// time element, or from the current UTC time when there is none.
        /// </summary>
        public class Notification
        {
            /// <summary>
            /// Kind of alert. None marks articles that raise nothing; GetMethod assigns Mention
            /// through Message, and the Facebook path assigns Facebook.
            /// </summary>
            public enum Method
            {
                None,
                Mention,
                Favourite,
                Retweet,
                QuoteTweet,
                Follower,
                Message,
                Facebook
            }

            /// <summary>
            /// Milliseconds since the Unix epoch. It is 0 when a time element's data-time cannot be
            /// parsed, because TryParse writes 0 on failure.
            /// </summary>
            public long TimeStamp { get; set; }
            public Method Source { get; set; }
            public string Html { get; set; }
            /// <summary>
            /// Key compared with the column's stored last key; in message columns it carries the
            /// appended timestamp.
            /// </summary>
            public string DataKey { get; set; }
        }

        /// <summary>
        /// Shared by all calls. The parse methods here only append to it and nothing in this class
        /// removes entries, so it grows across polls unless a caller replaces or clears it.
        /// </summary>
        public static List<Notification> _notifications = new List<Notification>();

        /// <summary>
        /// Exposes the same list object as _notifications; setting it swaps the list that later
        /// parses append to and count against.
        /// </summary>
        public static List<Notification> Notifications
        {
            get { return _notifications; }
            set { _notifications = value; }
        }

        /// <summary>
        /// Returns true when this pass added at least one notification, judged by the shared list's
        /// count before and after. startupCheck is cleared as soon as any interactions or message
        /// column is present, even if nothing new was found. With neither column present, the flag
        /// and the list stay untouched and false is returned.
        /// </summary>
        public static bool HasNewTwitterNotifications(string pageSource, ref bool startupCheck,
            bool testNotifications = false)
        {
            bool hasNew = false;

            // Parse the page source into an HtmlDocument that we can query.
            var doc = new HtmlDocument();
            doc.LoadHtml(pageSource);

            // Find "interactions" section (CSS class name = "column-type-interactions").
            IEnumerable<HtmlNode> interactionSections =
                doc.DocumentNode.Descendants("section")
                    .Where(section => section.Attributes["class"] != null
                                      && section.Attributes["class"].Value.ToLower().Contains("column-type-interactions"));

            // Find "messages" section (CSS class name = "column-type-message").
            IEnumerable<HtmlNode> messageSections =
                doc.DocumentNode.Descendants("section")
                    .Where(section => section.Attributes["class"] != null
                                      && section.Attributes["class"].Value.ToLower().Contains("column-type-message"));

            // Interaction columns come first, then message columns, so notifications are appended
            // in that order; this stays null when the page has neither.
            List<HtmlNode> columnSections = null;
            if (interactionSections.Any())
            {
                columnSections = interactionSections.ToList();
            }

            if (messageSections.Any())
            {
                if (columnSections != null)
                {
                    columnSections.AddRange(messageSections.ToList());
                }
                else
                {
                    columnSections = messageSections.ToList();
                }
            }

            int countBefore = _notifications.Count;
         
            if (columnSections != null)
            {
                startupCheck = false;
                foreach (HtmlNode columnSection in columnSections)
                {
                    _notifications.AddRange(GetTwitterContainerNotifications(columnSection, testNotifications));
                }
            }

            hasNew = _notifications.Count > countBefore;

            return hasNew;
        }

        /// <summary>
        /// Same flow as the Twitter check, but over div elements whose lowercased class contains
        /// storystream. Each one is parsed with its position so that its last key is stored
        /// separately.
        /// </summary>
        public static bool HasNewFacebookNotifications(string pageSource, ref bool startupCheck, bool testNotifications = false)
        {
            bool hasNew = false;

            // Parse the page source into an HtmlDocument that we can query.
            var doc = new HtmlDocument();
            doc.LoadHtml(pageSource);

            // Find "storystream" sections (CSS class name = "storystream")
            IEnumerable<HtmlNode> baseSections =
                doc.DocumentNode.Descendants("div")
                    .Where(
                        section =>
                            section.Attributes["class"] != null
                            && section.Attributes["class"].Value.ToLower().Contains("storystream"));

            List<HtmlNode> columnSections = null;
            if (baseSections.Any())
            {
                columnSections = baseSections.ToList();
            }

            int countBefore = _notifications.Count;
  
            if (columnSections != null)
            {
                startupCheck = false;
                foreach (HtmlNode columnSection in columnSections)
                {
                    // IndexOf gives the column's position in the list, which picks its tracker
                    // key: position 0 uses Facebook and position 2 uses Facebook_2.
                    _notifications.AddRange(GetFacebookContainerNotifications(columnSection, columnSections.IndexOf(columnSection), testNotifications));
                }
            }

            hasNew = _notifications.Count > countBefore;

            return hasNew;
        }

        /// <summary>
        /// Reads the string as milliseconds since the Unix epoch and drops the sub-second part by
        /// integer division: 1500000000123 adds 1500000000 seconds. Input that does not parse as a
        /// long returns the epoch itself, and the result's Kind is Unspecified, not Utc.
        /// </summary>
        public static DateTime GetDate(string javaScriptTimeStamp)
        {
            var date = new DateTime(1970, 1, 1);
            long ticks;
            if (Int64.TryParse(javaScriptTimeStamp, out ticks))
            {
                date = date.AddSeconds(ticks/1000);
            }

            return date;
        }

        /// <summary>
        /// Current UTC time as milliseconds since the Unix epoch, including a fractional part that
        /// callers cut off at the decimal point before parsing.
        /// </summary>
        private static double GetJavascriptDate()
        {
            return
                DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        private static List<Notification> GetTwitterContainerNotifications(HtmlNode interactionContainer,
            bool forTestNotifications = false)
        {
            var retVal = new List<Notification>();

            string lastDataKeyId = string.Empty;
            string sectionName = string.Empty;
            string lastDataKeyString = string.Empty;

            // The attribution text is the account part of the tracker key and stays empty when no
            // such span exists.
            HtmlNode attribution = interactionContainer.Descendants("span").FirstOrDefault(
                span => span.Attributes["class"] != null && span.Attributes["class"].Value.Contains("attribution"));
            string accountId = string.Empty;
            if (attribution != null)
            {
                accountId = attribution.InnerText.Trim();
            }

            // Find the data-attribute of this section (used in combination with its header in the top left to uniquely identify
            // this section
            HtmlAttribute dataColumn =
                interactionContainer.Attributes.FirstOrDefault(
                    attribute => attribute.Name.ToLower() == "data-column");

            // Find the name of this section to uniquely identify it from the 4 sections that have the same "data-column" name.
            HtmlNode columnHead =
                interactionContainer.Descendants("span")
                    .FirstOrDefault(
                        span => span.Attributes["class"] != null && span.Attributes["class"].Value == "column-head-title");

            // Find the first h1 heading to determine if we're looking at messages or feed
            HtmlNode columnHeading =
                interactionContainer.Descendants("h1")
                    .FirstOrDefault();

            // A column counts as a message column when its first h1 has a class containing
            // messages; only then are timestamps appended to keys.
            bool messages = false;
            if (columnHeading != null)
            {
                messages = columnHeading.Attributes["class"] != null &&
                           columnHeading.Attributes["class"].Value.Contains("messages");
            }

            if (dataColumn != null && columnHead != null)
            {
                sectionName = columnHead.InnerText.Trim();

                lastDataKeyId = String.Format("{0}_{1}", sectionName, accountId);

                lastDataKeyString = Configuration.NotificationsTracker.GetLastDataKey(lastDataKeyId);

                IEnumerable<HtmlNode> articles =
                    interactionContainer.Descendants("article")
                        .Where(article => article.Attributes["data-key"] != null
                                          && !string.IsNullOrEmpty(article.Attributes["data-key"].Value));

                foreach (HtmlNode article in articles)
                {
                    HtmlNode timeNode = article.Descendants("time").FirstOrDefault();
                    bool isUnread = article.Attributes["class"] != null &&
                                  article.Attributes["class"].Value.ToLower().Contains("is-unread");

                    string dataKey = article.Attributes["data-key"] != null ? article.Attributes["data-key"].Value : string.Empty;
                    long timeStamp = -1;

                    if (timeNode != null)
                    {
                        // A missing or non-numeric data-time leaves timeStamp at 0, not -1,
                        // because TryParse always writes its out argument.
                        long.TryParse(timeNode.GetAttributeValue("data-time", string.Empty), out timeStamp);
                    }
                    else
                    {
                        // Without a time element the current time is used, cut at the decimal
                        // point so long.TryParse accepts it: 1500000000123.4 becomes
                        // 1500000000123.
                        string js = GetJavascriptDate().ToString(CultureInfo.InvariantCulture);
                        if (js.IndexOf(".", StringComparison.Ordinal) > 0)
                        {
                            js = js.Substring(0, js.IndexOf(".", StringComparison.Ordinal));
                        }

                        long.TryParse(js, out timeStamp);
                    }

                    if (messages)
                    {
                        // Appending the time makes a message key change whenever the
                        // conversation's time changes: conversation-12 at 1500000000000 becomes
                        // conversation-12-1500000000000. GetMethod still reads the prefix before
                        // the first hyphen.
                        dataKey = string.Format("{0}-{1}", dataKey, timeStamp.ToString());
                    }

                    // Articles without a data key are skipped
                    if (!string.IsNullOrEmpty(dataKey))
                    {
                        // A case-insensitive match with the stored key ends the walk through the
                        // else branch. In test mode every keyed article is taken instead, and the
                        // stored key is still overwritten afterwards.
                        if (!string.Equals(dataKey, lastDataKeyString, StringComparison.CurrentCultureIgnoreCase) ||
                            forTestNotifications)
                        {
                            // new datakey found or we are testing notifications
                            Notification.Method method = GetMethod(dataKey);

                            if (method == Notification.Method.Message)
                            {
                                if (!isUnread && !forTestNotifications)
                                {
                                    // Don't alert a message notification if it has already been read, unless we are testing
                                    method = Notification.Method.None;
                                }
                            }

                            // Articles whose prefix GetMethod does not recognise are dropped, but
                            // they do not stop the walk.
                            if (method != Notification.Method.None)
                            {
                                var n = new Notification();

                                n.TimeStamp = timeStamp;
                                n.Source = method;
                                n.Html = article.InnerHtml;
                                n.DataKey = dataKey;

                                retVal.Add(n);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                }
            }

            // The first collected notification, the topmost new article, becomes the stored key.
            // When nothing was collected, the stored key is left as it was.
            if (retVal.Count > 0)
            {
                Configuration.NotificationsTracker.SetLastDataKey(lastDataKeyId, retVal.First().DataKey);
                
                if (string.IsNullOrEmpty(lastDataKeyString))
                {
                    // If we have no last data key string for the specified section then this must be the app's first run for said accounts.
                    // If that is the case then don't fire any notifications as they are old ones.
                    retVal.Clear();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Facebook counterpart: it walks articles with a non-empty data-store attribute, keyed by
        /// data-dedupekey, and turns each into a Facebook notification. Articles without a dedupe
        /// key are passed over without stopping the walk.
        /// </summary>
        private static List<Notification> GetFacebookContainerNotifications(HtmlNode facebookBaseSectionNode, int sectionIndex,
            bool forTestNotifications = false)
        {
            var retVal = new List<Notification>();

            // Each story stream keeps its own last key: the first under "Facebook", the next ones numbered
            string lastDataKeyId = sectionIndex == 0 ? "Facebook" : string.Format("Facebook_{0}", sectionIndex);
            string lastDataKeyString = string.Empty;

            lastDataKeyString = Configuration.NotificationsTracker.GetLastDataKey(lastDataKeyId);

            IEnumerable<HtmlNode> articles =
                facebookBaseSectionNode.Descendants("article")
                    .Where(
                        article =>
                            article.Attributes["data-store"] != null &&
                            !string.IsNullOrEmpty(article.Attributes["data-store"].Value));

            foreach (HtmlNode article in articles)
            {
                HtmlNode timeNode = article.Descendants("time").FirstOrDefault();
                bool isUnread = article.Attributes["class"] != null &&
                              article.Attributes["class"].Value.ToLower().Contains("is-unread");

                string dataKey = article.Attributes["data-dedupekey"] != null
                    ? article.Attributes["data-dedupekey"].Value
                    : string.Empty;
                long timeStamp = -1;

                if (timeNode != null)
                {
                    long.TryParse(timeNode.GetAttributeValue("data-time", string.Empty), out timeStamp);
                }
                else
                {
                    string js = GetJavascriptDate().ToString(CultureInfo.InvariantCulture);
                    if (js.IndexOf(".", StringComparison.Ordinal) > 0)
                    {
                        js = js.Substring(0, js.IndexOf(".", StringComparison.Ordinal));
                    }

                    long.TryParse(js, out timeStamp);
                }

                // Articles without a data key are skipped
                if (!string.IsNullOrEmpty(dataKey))
                {
                    // As in the Twitter path, reaching the stored key ends the walk unless
                    // notifications are being tested.
                    if (!string.Equals(dataKey, lastDataKeyString, StringComparison.CurrentCultureIgnoreCase) ||
                        forTestNotifications)
                    {
                        // new datakey found or we are testing notifications
                        Notification.Method method = Notification.Method.Facebook;

                        if (method == Notification.Method.Message)
                        {
                            if (!isUnread && !forTestNotifications)
                            {
                                // Don't alert a message notification if it has already been read, unless we are testing
                                method = Notification.Method.None;
                            }
                        }

                        if (method != Notification.Method.None)
                        {
                            var n = new Notification();

                            n.TimeStamp = timeStamp;
                            n.Source = method;
                            n.Html = article.InnerHtml;
                            n.DataKey = dataKey;

                            retVal.Add(n);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            if (retVal.Count > 0)
            {
                // The topmost new article's key is stored for this stream, and a stream with no
                // stored key reports nothing on its first pass.
                Configuration.NotificationsTracker.SetLastDataKey(lastDataKeyId, retVal.First().DataKey);
                
                if (string.IsNullOrEmpty(lastDataKeyString))
                {
                    // If we have no last data key string for the specified section then this must be the app's first run for said accounts.
                    // If that is the case then don't fire any notifications as they are old ones.
                    retVal.Clear();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Maps the key's prefix to a kind, ignoring case; the prefix ends at the first underscore,
        /// or at the first hyphen when there is no underscore. For example, favorite_789 gives
        /// Favourite and quoted-5 gives QuoteTweet. A key with neither delimiter, or with an
        /// unknown prefix, gives None.
        /// </summary>
        private static Notification.Method GetMethod(string notificationDataKey)
        {
            var retVal = Notification.Method.None;
            string delimiter = "_";

            if (notificationDataKey.IndexOf(delimiter) < 0)
            {
                delimiter = "-";
            }

            if (notificationDataKey.IndexOf(delimiter) > -1)
            {
                string type = notificationDataKey.Substring(0, notificationDataKey.IndexOf(delimiter));

                switch (type.ToLower())
                {
                    case "mention":
                        retVal = Notification.Method.Mention;
                        break;
                    case "quoted":
                        retVal = Notification.Method.QuoteTweet;
                        break;
                    case "favorite":
                        retVal = Notification.Method.Favourite;
                        break;
                    case "follow":
                        retVal = Notification.Method.Follower;
                        break;
                    case "retweet":
                        retVal = Notification.Method.Retweet;
                        break;
                    case "conversation":
                        retVal = Notification.Method.Message;
                        break;
                }
            }

            return retVal;
        }
    }
}
