/*
 * Checks that NotificationParser reports only items newer than the key it stored last time. Keys
 * are stored in the "TimeStamps" section of ConfigurationReader, under the column title joined to
 * its attribution, or under "Facebook" for stories. A column seen for the first time only stores
 * its newest key. Each later parse adds notifications to the shared
 * NotificationParser.Notifications list, so results build up across calls within a test unless it
 * is cleared. Message columns key on data-key and time, and test mode returns every article.
 */
using System.Linq;
using TwitterInAnApp;
using Xunit;
using Method = TwitterInAnApp.NotificationParser.Notification.Method;
using Reader = ConfigurationReader.ConfigurationReader;

public class NotificationParserTests
{
    private static string Column(string type, string title, string headingClass, params string[] articles)
    {
        return string.Format("<html><body><section class='js-column {0}' data-column='c1'><h1 class='{1}'><span class='column-head-title'>{2}</span>" +
            "<span class='attribution'>@me</span></h1>{3}</section></body></html>", type, headingClass, title, string.Concat(articles));
    }

    private static string Article(string key, string articleClass = "", int time = 1000)
    {
        return string.Format("<article class='{0}' data-key='{1}'><time data-time='{2}'></time><p>text of {1}</p></article>", articleClass, key, time);
    }

    /// <summary>
    /// Each call starts from a fresh startup flag set to true and ignores the flag's new value.
    /// </summary>
    private static bool Parse(string source, bool testMode = false)
    {
        bool startup = true;
        return NotificationParser.HasNewTwitterNotifications(source, ref startup, testMode);
    }

    [Fact]
    public void AColumnSeenFirstStoresItsNewestKeyAndTheNextMentionNotifies()
    {
        TestHost.ResetSettings();
        bool startup = true;

        Assert.False(NotificationParser.HasNewTwitterNotifications(Column("column-type-interactions", "Notifications", "", Article("mention_1")), ref startup));
        // The first parse clears the startup flag and stores mention_1 without notifying.
        Assert.False(startup);
        Assert.Empty(NotificationParser.Notifications);
        Assert.Equal("mention_1", Reader.GetSetting("TimeStamps", "Notifications_@me"));

        Assert.True(Parse(Column("column-type-interactions", "Notifications", "", Article("mention_2"), Article("mention_1"))));
        var notification = Assert.Single(NotificationParser.Notifications);
        Assert.Equal(Method.Mention, notification.Source);
        Assert.Contains("text of mention_2", notification.Html);
        // The newer mention_2 is reported and becomes the stored key.
        Assert.Equal("mention_2", Reader.GetSetting("TimeStamps", "Notifications_@me"));
    }

    [Fact]
    public void EachKeyPrefixGivesItsKindUpToTheStoredKey()
    {
        TestHost.ResetSettings();
        Parse(Column("column-type-interactions", "Notifications", "", Article("mention_1")));

        Parse(Column("column-type-interactions", "Notifications", "",
            Article("quoted_6"), Article("favorite_5"), Article("follow_4"), Article("retweet_3"), Article("unknown_2"), Article("mention_1"), Article("mention_0")));

        // Articles are read down to the stored mention_1: the four known prefixes each give a
        // kind, unknown_2 gives none, and mention_0 past the stored key is not reached.
        Assert.Equal(new[] { Method.QuoteTweet, Method.Favourite, Method.Follower, Method.Retweet },
            NotificationParser.Notifications.Select(item => item.Source).ToArray());
    }

    [Fact]
    public void AMessageColumnAlertsOnlyUnreadConversationsButTestModeReturnsEveryArticle()
    {
        TestHost.ResetSettings();
        Parse(Column("column-type-message", "Messages", "column-title messages", Article("conversation_1", "is-unread")));
        // A message key joins data-key and time, here conversation_1 and 1000.
        Assert.Equal("conversation_1-1000", Reader.GetSetting("TimeStamps", "Messages_@me"));

        string source = Column("column-type-message", "Messages", "column-title messages",
            Article("conversation_3", "", 3000), Article("conversation_2", "is-unread", 2000), Article("conversation_1"));
        Parse(source);
        var message = Assert.Single(NotificationParser.Notifications);
        Assert.Equal(Method.Message, message.Source);
        // The newest article, conversation_3, is not unread and is skipped; the unread
        // conversation_2 is reported.
        Assert.Equal("conversation_2-2000", message.DataKey);

        // The list is shared, so it is emptied before the test-mode pass is counted.
        NotificationParser.Notifications.Clear();
        Assert.True(Parse(source, true));
        // Test mode reports all three articles, read or not, and even the already stored one.
        Assert.Equal(new[] { "conversation_3-3000", "conversation_2-2000", "conversation_1-1000" },
            NotificationParser.Notifications.Select(item => item.DataKey).ToArray());
    }

    [Fact]
    public void FacebookStoriesFollowTheSameFirstRunAndNewKeyRules()
    {
        TestHost.ResetSettings();
        bool startup = true;
        // The doubled braces make string.Format output an empty data-store object.
        string story = "<article data-store='{{}}' data-dedupekey='{0}'><p>story {0}</p></article>";
        string page = "<html><body><div class='storystream'>{0}</div></body></html>";

        Assert.False(NotificationParser.HasNewFacebookNotifications(string.Format(page, string.Format(story, "k1")), ref startup));
        Assert.Equal("k1", Reader.GetSetting("TimeStamps", "Facebook"));

        // The same startup variable, now false, is passed again; k2 is newer than the stored k1.
        Assert.True(NotificationParser.HasNewFacebookNotifications(string.Format(page, string.Format(story, "k2") + string.Format(story, "k1")), ref startup));
        var notification = Assert.Single(NotificationParser.Notifications);
        Assert.Equal(Method.Facebook, notification.Source);
        Assert.Equal("k2", notification.DataKey);
    }

    [Fact]
    public void ATimeElementWithoutItsTimeDoesNotStopTheCheck()
    {
        TestHost.ResetSettings();
        bool startup = true;
        string untimed = "<article data-key='{0}' data-store='1' data-dedupekey='{0}'><time></time></article>";
        string stream = "<html><body><div class='storystream'>{0}</div></body></html>";
        Parse(Column("column-type-interactions", "Notifications", "", string.Format(untimed, "mention_1")));
        NotificationParser.HasNewFacebookNotifications(string.Format(stream, string.Format(untimed, "k1")), ref startup);

        // Neither time element has a data-time value, yet both parsers still find the new item.
        Assert.True(Parse(Column("column-type-interactions", "Notifications", "", string.Format(untimed, "mention_2"), string.Format(untimed, "mention_1"))));
        Assert.True(NotificationParser.HasNewFacebookNotifications(string.Format(stream, string.Format(untimed, "k2") + string.Format(untimed, "k1")), ref startup));
        // Both results land in the one shared list, in the order the parsers ran.
        Assert.Equal(new[] { Method.Mention, Method.Facebook }, NotificationParser.Notifications.Select(item => item.Source).ToArray());
    }

    [Fact]
    public void EachFacebookStoryStreamKeepsItsOwnLastStory()
    {
        TestHost.ResetSettings();
        bool startup = true;
        string story = "<article data-store='1' data-dedupekey='{0}'></article>";
        string page = "<html><body><div class='storystream'>" + string.Format(story, "a1") + "</div><div class='storystream'>" + string.Format(story, "b1") + "</div></body></html>";

        // The first pass stores keys for both streams.
        NotificationParser.HasNewFacebookNotifications(page, ref startup);

        // Repeating the same page must report nothing; if one stored key served both streams, the
        // other stream's story would look new.
        Assert.False(NotificationParser.HasNewFacebookNotifications(page, ref startup));
        Assert.Empty(NotificationParser.Notifications);
    }
}
