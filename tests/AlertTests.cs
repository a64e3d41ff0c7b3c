/*
 * Drives the two alert windows with hand-made notifications and checks what they show. The basic
 * alert test puts six notifications into the shared NotificationParser.Notifications list and
 * reads the alert's label texts in on-screen order. The extended alert test passes a page template
 * to SetupWindow, then sends notifications through Show and UpdateNotifications. It polls the page
 * source of the alert's embedded browser, because the stub browser loads its page through queued
 * UI work rather than at once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using TwitterInAnApp;
using Xunit;
using Notification = TwitterInAnApp.NotificationParser.Notification;

public class AlertTests
{
    /// <summary>
    /// Html defaults to empty, since the basic alert only counts notifications by their Source
    /// kind.
    /// </summary>
    private static Notification Note(Notification.Method method, string html = "")
    {
        return new Notification { Source = method, Html = html };
    }

    [Fact]
    public void TheBasicAlertCountsTheNotificationsOfEachKind()
    {
        TestHost.ResetSettings();
        // The alert reads this static list, so the list must be filled before Show and is shared
        // with any other test that sets it.
        NotificationParser.Notifications = new List<Notification>
        {
            Note(Notification.Method.Mention), Note(Notification.Method.Follower), Note(Notification.Method.Follower),
            Note(Notification.Method.Retweet), Note(Notification.Method.Message), Note(Notification.Method.Message)
        };
        // Both forms are disposed by the using blocks, and the alert is shown over a visible
        // owner.
        using (var owner = new Form())
        using (var alert = new BasicAlert())
        {
            owner.Show();
            alert.Show(owner);

            var texts = Forms.GetControlsRecursive(alert, true, typeof(Label)).Select(label => label.Text.Trim()).ToList();
            // The six notes give 2 messages, 1 mention, 2 followers and 1 retweet: a count of one
            // takes the singular word. The expected order puts messages first although the list
            // starts with a mention, so order comes from the alert's layout, not from the list.
            Assert.Equal(new[] { "New Activity", "2 messages", "1 mention", "2 followers", "1 retweet" }, texts.ToArray());
            Assert.True(alert.Visible);
        }
    }

    [Fact]
    public void TheExtendedAlertShowsEachNotificationAndUpdatesInPlace()
    {
        TestHost.ResetSettings();
        using (var owner = new Form())
        using (var alert = new ExtendedAlert())
        {
            owner.Show();
            // The template's stylesheet link is expected to survive into every page the alert
            // builds from it.
            alert.SetupWindow("<html><head><link rel='stylesheet' href='https://example.org/deck.css'></head><body></body></html>");
            Assert.True(alert.IsInitialized);

            alert.Show(owner, new List<Notification> { Note(Notification.Method.Mention, "<p>first mention</p>"), Note(Notification.Method.Follower, "<p>new follower</p>") });
            var browser = Forms.GetControlsRecursive(alert, true, typeof(ChromiumWebBrowser)).Cast<ChromiumWebBrowser>().Single();
            // GetSourceAsync().Result blocks until the source is read; WaitFor repeats the check
            // until the mention text appears or it gives up.
            Assert.True(TestHost.WaitFor(() => browser.GetMainFrame().GetSourceAsync().Result.Contains("first mention")));
            string page = browser.GetMainFrame().GetSourceAsync().Result;
            Assert.True(alert.Visible);
            Assert.Contains("first mention", page);
            Assert.Contains("new follower", page);
            Assert.Contains("https://example.org/deck.css", page);

            // The update is expected to replace the shown notifications rather than add to them,
            // so the first mention must be gone.
            alert.UpdateNotifications(new List<Notification> { Note(Notification.Method.Retweet, "<p>a retweet</p>") });
            Assert.True(TestHost.WaitFor(() => browser.GetMainFrame().GetSourceAsync().Result.Contains("a retweet")));
            page = browser.GetMainFrame().GetSourceAsync().Result;
            Assert.Contains("a retweet", page);
            Assert.DoesNotContain("first mention", page);
        }
    }
}
