/*
 * Drives MenuHandler through stub CefSharp menu types. It checks which context-menu items appear
 * for link and image parameters, and what the commands put on the clipboard or into the Pictures
 * folder. Image tests serve PNG bytes from a LocalServer so that the handler and Images.LoadImage
 * fetch real URLs.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using TwitterInAnApp;
using Xunit;
using HiddenBrowser = CefSharp.OffScreen.ChromiumWebBrowser;

public class MenuHandlerTests
{
    /// <summary>
    /// Records each added label in order, with "-" for each separator, so whole menus can be
    /// compared as arrays.
    /// </summary>
    private class MenuModel : IMenuModel
    {
        public readonly List<string> Items = new List<string>();

        public bool AddSeparator()
        {
            Items.Add("-");
            return true;
        }

        public bool AddItem(CefMenuCommand commandId, string label)
        {
            Items.Add(label);
            return true;
        }
    }

    private class MenuParams : IContextMenuParams
    {
        public string LinkUrl { get; set; }
        public string SourceUrl { get; set; }
        public bool HasImageContents { get; set; }
    }

    /// <summary>
    /// One off-screen browser is shared by every test in the class.
    /// </summary>
    private static readonly HiddenBrowser Browser = new HiddenBrowser("", null, null, false);

    private static List<string> Menu(MenuParams parameters)
    {
        var model = new MenuModel();
        // Each call builds a fresh handler and model, so menus from earlier calls cannot leak in.
        new MenuHandler { OwnerForm = new Form() }.OnBeforeContextMenu(Browser, null, null, parameters, model);
        return model.Items;
    }

    private static void Run(MenuHandler handler, int command, MenuParams parameters)
    {
        // The number is cast straight to CefMenuCommand, with no event flags.
        handler.OnContextMenuCommand(Browser, null, null, parameters, (CefMenuCommand)command, CefEventFlags.None);
    }

    [Fact]
    public void LinkItemsComeOnlyForALinkAndImageItemsOnlyForAnImageWithASource()
    {
        TestHost.ResetSettings();

        // With no link and no image, only a separator and Find Urls are expected.
        Assert.Equal(new[] { "-", "Find Urls" }, Menu(new MenuParams()).ToArray());
        Assert.Equal(new[] { "-", "Copy Url", "Browse Url", "-", "Find Urls" }, Menu(new MenuParams { LinkUrl = "https://t.co/a" }).ToArray());
        // HasImageContents alone adds no image items; the next case shows they need a SourceUrl as
        // well.
        Assert.Equal(new[] { "-", "Find Urls" }, Menu(new MenuParams { HasImageContents = true }).ToArray());
        Assert.Equal(new[] { "-", "Find Urls", "-", "Save Image", "Copy Image" },
            Menu(new MenuParams { SourceUrl = "https://pbs.twimg.com/a.png", HasImageContents = true }).ToArray());
    }

    [Fact]
    public void CopyUrlAndFindUrlsPutTheLinksOnTheClipboard()
    {
        TestHost.ResetSettings();
        Configuration.ShowMenuConfirmations = false;
        var handler = new MenuHandler { OwnerForm = new Form() };

        Run(handler, 26501, new MenuParams { LinkUrl = "https://t.co/copied" });
        // After this command the clipboard must hold exactly the LinkUrl.
        Assert.Equal("https://t.co/copied", Clipboard.GetText());

        // The page script's result, as the browser hands it back after the menu opened
        typeof(MenuHandler).GetField("_mouseoverElement", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(handler,
            new Dictionary<string, object> { { "element", "<p><a rel='url' href='https://t.co/one'>1</a> <a rel='user' href='/someone'>@a</a> " +
                "<a rel='hashtag' href='/tag'>#b</a> <a rel='url' href='https://t.co/two'>2</a></p>" } });
        // Of the four anchors, only the two with rel='url' count, joined by CRLF in document
        // order; the user and hashtag links are skipped.
        Run(handler, 26511, new MenuParams());
        Assert.Equal("https://t.co/one\r\nhttps://t.co/two", Clipboard.GetText());
    }

    [Fact]
    public void SaveImageWritesTheServedImageIntoPicturesUnderItsName()
    {
        TestHost.ResetSettings();
        Configuration.ShowMenuConfirmations = false;
        string pictures = Path.Combine(TestHost.Home, "Pictures");
        Directory.CreateDirectory(pictures);

        using (var server = new LocalServer())
        using (var stream = new MemoryStream())
        {
            new Bitmap(6, 4).Save(stream, ImageFormat.Png);
            // The served path ends in ":large", but the file must be saved as photo.png, so the
            // suffix after the extension is dropped.
            server.Set("/media/photo.png:large", stream.ToArray());

            Run(new MenuHandler { OwnerForm = new Form() }, 26512, new MenuParams { SourceUrl = server.Origin + "/media/photo.png:large", HasImageContents = true });
        }

        // Image.FromFile holds the file open, so the image is disposed at the end of the block.
        using (var saved = Image.FromFile(Path.Combine(pictures, "photo.png")))
        {
            Assert.Equal(new Size(6, 4), saved.Size);
        }
    }

    [Fact]
    public void ImagesFromOneServerLoadOneAfterAnother()
    {
        using (var server = new LocalServer())
        using (var stream = new MemoryStream())
        {
            new Bitmap(3, 2).Save(stream, ImageFormat.Png);
            server.Set("/media/photo.png", stream.ToArray());

            // The three loads run one after another on a worker task, and the wait below gives
            // them ten seconds in all.
            var loads = Task.Run(() => Enumerable.Range(0, 3).Select(_ => Images.LoadImage(server.Origin + "/media/photo.png")).ToList());

            Assert.True(loads.Wait(10000));
            Assert.All(loads.Result, image => Assert.Equal(new Size(3, 2), image.Size));
        }
    }
}
