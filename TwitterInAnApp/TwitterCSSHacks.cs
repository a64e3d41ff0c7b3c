/*
 * CSS patches for TweetDeck, chosen in Options: HideConversationButtons hides the conversation
 * buttons and EnableConversationButtonFix lets a click on a button's icon reach the button. They
 * go into one style element, added once and removed by ClearCSS.
 */
using CefSharp;
using System;

namespace TwitterInAnApp
{
	public static class TwitterCSSHacks
	{
		private const string StyleElementName = "twitterInAnAppInjection_CSSHacks";

		public static async void ApplyCSS(IWebBrowser twitterBrowser)
		{
			if (!twitterBrowser.IsLoading && twitterBrowser.IsBrowserInitialized)
			{
				String css = String.Empty;

				if (Configuration.HideConversationButtons)
				{
					css += ".js-show-detail { display: none !important; } ";
				}

				if (Configuration.EnableConversationButtonFix)
				{
					css += ".js-show-detail * { pointer-events: none; } ";
				}

				if (css.Length > 0)
				{
					String script = @"(function() { if($('head').find('[name=""[0]""]').length == 0) { $('head').append('<style name=""[0]"">[1]</style>'); } return true; }) ();".Replace("[0]", StyleElementName).Replace("[1]", css);
					await twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);
				}
			}
		}

		public static async void ClearCSS(IWebBrowser twitterBrowser)
		{
			if (!twitterBrowser.IsLoading && twitterBrowser.IsBrowserInitialized)
			{
				String script = @"(function() { $('head').find('[name=""[0]""]').remove(); return true; }) ();".Replace("[0]", StyleElementName);
				await twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);
			}
		}
	}
}
