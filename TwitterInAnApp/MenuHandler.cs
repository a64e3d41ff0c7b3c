/*
 * Extends the embedded browser's context menu with link, image and post-link commands, and carries
 * them out. OnBeforeContextMenu adds the items that fit what was clicked and asks the page for its
 * currentMouseTracker value, keeping it for later; OnContextMenuCommand then dispatches on the
 * chosen command id. Find Urls parses the kept element's HTML to copy its links. Image commands
 * download through Images.LoadImage, then either save to the user's Pictures folder or copy to the
 * clipboard. Messages appear only when Configuration.ShowMenuConfirmations is set.
 */
using CefSharp;
using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using OffScreenBrowser;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace TwitterInAnApp
{
	public class MenuHandler : IContextMenuHandler
	{
		/// <summary>
		/// Custom command ids in CEF's user range, which starts at 26500, so they do not clash with
		/// built-in commands; the same values are used when adding items and when dispatching.
		/// </summary>
		private const int CopyURL = 26501;
		private const int CopyImageUrl = 26502;
		private const int CopyImage = 26503;
		private const int FindTweetUrls = 26511;
		private const int SaveImage = 26512;
		private const int GotoURL = 26520;

		private Form _ownerForm = null;
		/// <summary>
		/// Result of the page script from the most recent menu, read by ParseElementForUrl; a null
		/// script result leaves the previous value in place.
		/// </summary>
		private object _mouseoverElement = null;

		public Form OwnerForm
		{
			get { return _ownerForm; }
			set { _ownerForm = value; }
		}

		/// <summary>
		/// Items are appended to the model CEF already built, and nothing is added unless OwnerForm
		/// is set. The method returns to CEF at the first await, so the script result is stored
		/// after the menu has been built.
		/// </summary>
		public async void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
		{
			if (_ownerForm != null)
			{
				model.AddSeparator();

				if (!String.IsNullOrEmpty(parameters.LinkUrl))
				{
					model.AddItem((CefMenuCommand)CopyURL, "Copy Url");
					model.AddItem((CefMenuCommand)GotoURL, "Browse Url");
					model.AddSeparator();
				}

				model.AddItem((CefMenuCommand)FindTweetUrls, "Find Urls");

				// Image items need both a source URL and image content, because both save and copy
				// download from SourceUrl.
				if (!String.IsNullOrEmpty(parameters.SourceUrl) && parameters.HasImageContents)
				{
					model.AddSeparator();
					model.AddItem((CefMenuCommand)SaveImage, "Save Image");
					model.AddItem((CefMenuCommand)CopyImage, "Copy Image");
				}

				string js = @"
					(function() 
					{						
						return currentMouseTracker;
					})
						
					();
				";

				var response = await browserControl.GetMainFrame().EvaluateScriptAsync(js);
				if (response != null)
				{
					if (response.Result != null)
					{
						_mouseoverElement = response.Result;
					}
				}
			}
		}

		public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
		{
			switch (commandId)
			{
				case (CefMenuCommand)CopyURL:					
					Clipboard.SetText(parameters.LinkUrl);
					if (Configuration.ShowMenuConfirmations)
					{
						MessageBox.Show("The selected Url has been copied to the clipboard", "Copy Url", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					break;

				case (CefMenuCommand)CopyImageUrl:
					if (!String.IsNullOrEmpty(parameters.SourceUrl))
					{
						Clipboard.SetText(parameters.SourceUrl);
					}
					else
					{
						Clipboard.SetText(parameters.LinkUrl);
					}
					
					if (Configuration.ShowMenuConfirmations)
					{
						MessageBox.Show("The selected Url has been copied to the clipboard", "Copy Url", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					break;

				case (CefMenuCommand)GotoURL:
					Uri linkUri;
					// Only absolute http or https links are handed to the shell, which opens them
					// with the default handler; other schemes and malformed URLs are ignored
					// without a message.
					if (Uri.TryCreate(parameters.LinkUrl, UriKind.Absolute, out linkUri) && (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps))
					{
						System.Diagnostics.Process.Start(linkUri.AbsoluteUri);
					}
					break;

				case (CefMenuCommand)FindTweetUrls:
					ParseElementForUrl();
					break;

				case (CefMenuCommand)SaveImage:
					SaveImageFromUrl(parameters.SourceUrl)?.Dispose();
					break;

				case (CefMenuCommand)CopyImage:
					// Downloads without saving; the returned image goes to the clipboard, and null
					// counts as failure.
					Image image = SaveImageFromUrl(parameters.SourceUrl, false);
					if (image != null)
					{
						Clipboard.SetImage(image);
						if (Configuration.ShowMenuConfirmations)
						{
							MessageBox.Show("The selected image has been copied to the clipboard", "Copy Image", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
					}
					else
					{
						if (Configuration.ShowMenuConfirmations)
						{
							MessageBox.Show("Failed to copy the selected image to the clipboard", "Copy Image", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}					
					break;
			}

			// False is returned for every command, handled or not.
			return false;
		}

		public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
		{
		}

		/// <summary>
		/// Returning false lets CEF show its own menu, built from the model prepared in
		/// OnBeforeContextMenu.
		/// </summary>
		public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
		{
			return false;
		}

		/// <summary>
		/// Expects the stored script result to be a dictionary whose "element" entry holds HTML.
		/// Only the first p element is searched, and an anchor counts only if its rel attribute
		/// contains neither "user" nor "hashtag". The hrefs are joined with CRLF, so three matching
		/// links give three lines. If the result is not a dictionary or the HTML has no p element,
		/// nothing happens and no message is shown.
		/// </summary>
		public void ParseElementForUrl()
		{
			var elementInfo = _mouseoverElement as Dictionary<string, object>;

			if (elementInfo != null)
			{
				if (elementInfo.ContainsKey("element") && elementInfo["element"] != null)
				{
					string elementHtml = elementInfo["element"].ToString();

					var document = new HtmlDocument();
					document.LoadHtml(elementHtml);

					var pNode = document.DocumentNode.Descendants("p").FirstOrDefault();
					if (pNode != null)
					{
						var urlNodes = pNode.Descendants("a").Where(item => item.Attributes["rel"] != null && item.Attributes["rel"].Value != null && !item.Attributes["rel"].Value.Contains("user") && !item.Attributes["rel"].Value.Contains("hashtag"));
						if (urlNodes.Any())
						{
							string toCopy = string.Empty;

							foreach (var urlElement in urlNodes)
							{
								toCopy += toCopy.Length > 0 ? "\r\n" : "";
								toCopy += urlElement.Attributes["href"].Value;
							}

							if (!string.IsNullOrEmpty(toCopy))
							{
								Clipboard.SetText(toCopy);

								if (Configuration.ShowMenuConfirmations)
								{
									MessageBox.Show("One or more Urls has been copied to the clipboard", "Copy Url", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
								}
							}
						}
						else
						{
							if (Configuration.ShowMenuConfirmations)
							{
								MessageBox.Show("There are no Urls availble to be copied to the clipboard", "Copy Url", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
						}
					}

					document = null;
				}
				else
				{
					if (Configuration.ShowMenuConfirmations)
					{
						MessageBox.Show("There are no Urls availble to be copied to the clipboard", "Copy Url", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
		}
		
		private Image SaveImageFromUrl(string imageUrl, bool saveImage=true)
		{
			// A null image means the download failed; the failure message appears only in save
			// mode, so the copy command reports failure itself.
			Image image = Images.LoadImage(imageUrl);
			if (image != null)
			{
				if (saveImage)
				{
					// The file name is the URL's last path segment with any query or colon suffix
					// cut off. For /media/abc.jpg:large the steps give \media\abc.jpg:large, then
					// abc.jpg:large, then abc.jpg; for /media/abc?format=jpg the result is abc.
					string fileName = new Uri(imageUrl).PathAndQuery.Replace('/', '\\');
					fileName = fileName.Substring(fileName.LastIndexOf("\\")).Replace("\\", "");

					if (fileName.Contains("?"))
					{
						fileName = fileName.Substring(0, fileName.IndexOf("?"));
					}

					if (fileName.Contains(":"))
					{
						fileName = fileName.Substring(0, fileName.IndexOf(":"));
					}

					FileInfo fileInfo = new FileInfo(fileName);
					string userProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
					// The image is written to Pictures under the user profile folder, using only
					// the derived name.
					string newPath = Path.Combine(userProfilePath, "Pictures", fileInfo.Name);

					image.Save(newPath);

					if (Configuration.ShowMenuConfirmations)
					{
						MessageBox.Show($"Image has been saved as: {newPath}", "Save Image", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
				}
			}
			else
			{
				if (saveImage)
				{
					if (Configuration.ShowMenuConfirmations)
					{
						MessageBox.Show("Image failed to download", "Save Image", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}

			// Returned in both modes so the copy command can reuse the download.
			return image;
		}
	}
}
