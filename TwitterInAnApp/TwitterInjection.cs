/*
 * Injects JavaScript helpers into the page in a CefSharp browser and switches its theme by running
 * script in the main frame. PerformInjections is the entry point. It sends several scripts, and
 * each one appends a named script element to the page body. The DOM listener's MutationObserver
 * ties them together: for every added node that contains a ".js-tweet", it attaches mouse tracking
 * and calls the optional checker functions. Each script first looks for its own named element, so
 * calling the injections again adds no duplicate functions or observers.
 */
using CefSharp;
using System;
using TwitterInAnApp;

namespace TwitterInAnApp
{
    public static class TwitterInjection
    {
        /// <summary>
        /// Does nothing unless the browser is initialized and not loading. The helpers are async
        /// void and are not awaited, so each one returns at its first await and this method never
        /// waits for any script to finish.
        /// </summary>
        public static async void PerformInjections(IWebBrowser twitterBrowser)
        {
            if (!twitterBrowser.IsLoading && twitterBrowser.IsBrowserInitialized)
            {
                // trackMouse, defined by the mouse tracker, is only looked up when a mousemove
                // fires. The three checkers are guarded with typeof in trackAddedNodes, so a
                // checker whose configuration flag is off is skipped.
                TwitterInjection.InjectMouseTracker(twitterBrowser);
                TwitterInjection.InjectConversationLinkRemover(twitterBrowser);
                TwitterInjection.InjectVideoIntercept(twitterBrowser);
                TwitterInjection.InjectDOMListener(twitterBrowser);
                TwitterInjection.InjectReplyHashtagTracker(twitterBrowser);
         }
        }

        public static async void SwitchTheme(IWebBrowser twitterBrowser, String theme)
        {
            if (!twitterBrowser.IsLoading && twitterBrowser.IsBrowserInitialized)
            {
                // Backslashes are escaped before single quotes, so the value stays inside the
                // single-quoted JavaScript literal. Example: a'b becomes a\'b. If quotes were
                // escaped first, the added backslash would be doubled as well. A null theme makes
                // Replace remove the placeholder, which leaves an empty literal.
                String safeTheme = theme == null ? null : theme.Replace("\\", "\\\\").Replace("'", "\\'");
                // The theme is substituted twice: once in the setTheme call and once in the
                // assignment to TD.settings.theme.
                String script = @"(function() { TD.settings.init(); TD.settings.setTheme('[0]'); TD.settings.theme='[0]'; return true; }) ();".Replace("[0]", safeTheme);
                JavascriptResponse response = await twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);
                if(response != null)
                {
                    if(response.Result != null)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Sends three scripts in sequence and awaits each one. This ensures trackAddedNodes and
        /// trackRemovedNodes exist in the page before the observer that calls them is created.
        /// </summary>
        private static async void InjectDOMListener(IWebBrowser twitterBrowser)
        {
            // For each added node that contains a ".js-tweet", binds a mousemove handler that
            // passes that node to trackMouse. It then runs whichever of checkReplyHashtag,
            // checkConversationLink and checkVideoLink are defined.
            String script = @"
					(function() 
					{
						if($('body').find('[name=""twitterInAnAppInjection_DOMAddedNodesTracker""]').length == 0)
						{
							$('body').append('<script name=""twitterInAnAppInjection_DOMAddedNodesTracker"">function trackAddedNodes(addedNodes) { $(addedNodes).each(function() { var addedElement = $(this);  if(addedElement.find("".js-tweet"").length > 0) { $(addedElement).mousemove(function(e) { trackMouse(addedElement, e); }); if (typeof(checkReplyHashtag) != ""undefined"") { checkReplyHashtag(addedElement); } if (typeof(checkConversationLink) != ""undefined"") { checkConversationLink(addedElement); } if (typeof(checkVideoLink) != ""undefined"") { checkVideoLink(addedElement); } } }); } </script>');
						}

						return true;
					})
						
					();
			";

            JavascriptResponse response = await  twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);

            // trackRemovedNodes has an empty body, and the observer below never calls it.
            script = @"
					(function() 
					{
						if($('body').find('[name=""twitterInAnAppInjection_DOMRemovedNodesTracker""]').length == 0)
						{
							$('body').append('<script name=""twitterInAnAppInjection_DOMRemovedNodesTracker"">function trackRemovedNodes(removedNodes) { } </script>');
						}

						return true;
					})
						
					();
			";

            response = await twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);

            // Observes the whole document subtree, but only mutation.addedNodes is forwarded.
            // Attribute and text changes also trigger the callback, yet they carry no added nodes
            // to act on.
            script = @"
					(function() 
					{
						if($('body').find('[name=""twitterInAnAppInjection_DOMListener""]').length == 0)
						{
							$('body').append('<script name=""twitterInAnAppInjection_DOMListener"">var injectionObserver = new MutationObserver(function(mutations) { mutations.forEach(function(mutation) { var addedNodes = mutation.addedNodes; if (addedNodes != null) { trackAddedNodes(addedNodes); } }); }); injectionObserver.observe(document, { attributes: true, childList: true, characterData: true, characterDataOldValue: true, subtree: true }); </script>');
						}

						return true;
					})
						
					();
			";

            response = await twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);
            if(response != null)
            {
                if(response.Result != null)
                {

                }
            }
        }

        /// <summary>
        /// Runs only when Configuration.RemoveConversationLink is set. Otherwise
        /// checkConversationLink stays undefined and the DOM listener skips it.
        /// </summary>
        private static async void InjectConversationLinkRemover(IWebBrowser twitterBrowser)
        {
            if(Configuration.RemoveConversationLink)
            {
                // In each tweet footer, finds span.link-complex-target and empties and removes it
                // 250 ms later. A footer without that span is left alone.
                String script = @"
					(function() 
					{
						if($('body').find('[name=""twitterInAnAppInjection_RemoveConversationLink""]').length == 0)
						{
							$('body').append('<script name=""twitterInAnAppInjection_RemoveConversationLink"">function removeConversationFooter (conversationFooter) { $(conversationFooter).empty().remove(); }; function checkConversationLink(modifiedElement) { modifiedElement = $(modifiedElement); $.each(modifiedElement.find("".js-tweet""), function () { var chirpContainer = $(this); var chirpContainerFooter = $(chirpContainer).find(""footer""); if (chirpContainerFooter.length > 0) { var conversationLinkElement = $(chirpContainerFooter).find(""span.link-complex-target""); if(conversationLinkElement.length > 0) { setTimeout(function() { removeConversationFooter(conversationLinkElement); }, 250) }; }}); }; </script>');
						}

						return true;
					})
						
					();
			";
                JavascriptResponse response = await twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);
                if(response != null)
                {
                    if(response.Result != null)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Runs only when Configuration.EnableVideoSupport is set.
        /// </summary>
        private static async void InjectVideoIntercept(IWebBrowser twitterBrowser)
        {
            if(Configuration.EnableVideoSupport)
            {
                // Prefers a source element inside a div.is-video or div.is-gif, falling back to an
                // anchor, and prefers href over src. The URL counts as internal when its lowercase
                // form contains twimg, t.co or vine.co. Only then is videohandler.trackVideo
                // called with the article's data-key and the URL. Both scripts are appended
                // together, but the presence check looks only for the second name.
                String script = @"
					(function() 
					{
						if($('body').find('[name=""twitterInAnAppInjection_VideoIntercept""]').length == 0)
						{
							$('body').append('<script name=""twitterInAnAppInjection_VideoChecker""> function isInternalURL(url) { var internalUrl = url.indexOf(""twimg"") > -1 || url.indexOf(""t.co"") > -1 || url.indexOf(""vine.co"") > -1; console.log(""Is internal Url: "", internalUrl); return internalUrl; }; function checkVideoLink(modifiedElement) { modifiedElement = $(modifiedElement); $.each(modifiedElement.find("".js-tweet""), function () { var chirpContainer = $(this); var parentContainer = $(chirpContainer).parents(""article""); var videoTweetId = $(parentContainer).attr(""data-key"");  var videoContainer = $(this).find(""div.is-video,div.is-gif"");  if(videoContainer.length > 0) { console.log(""Video/Gif located for Tweet Id:"", videoTweetId); var videoAnchor = $(videoContainer).find(""source""); if(videoAnchor.length == 0) { videoAnchor = $(videoContainer).find(""a""); } if (videoAnchor.length > 0) { console.log(""Video Anchor Located."", $(videoAnchor)); var videoUrl = $(videoAnchor).attr(""href""); if (videoUrl == undefined) { videoUrl = $(videoAnchor).attr(""src""); console.log(""Video Url:"", videoUrl); } var isInternal = videoUrl != undefined && isInternalURL(videoUrl.toLowerCase()); if (isInternal) { videohandler.trackVideo(videoTweetId, videoUrl); removeVideoClickHandler(videoTweetId, videoContainer); }}} }); }; </script>');
							$('body').append('<script name=""twitterInAnAppInjection_VideoIntercept""> function removeVideoClickHandler(tweetId, videoContainer) { $(videoContainer).off(""click""); $(videoContainer).click(function(e) { console.log(""Click handler intercepted."", videoContainer); videohandler.showVideo(tweetId); return false; }); }; </script>');
						}

						return true;
					})
						
					();
			";
                JavascriptResponse response = await twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);
                if(response != null)
                {
                    if(response.Result != null)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Always injected, because trackAddedNodes binds trackMouse to every added tweet
        /// container.
        /// </summary>
        private static async void InjectMouseTracker(IWebBrowser twitterBrowser)
        {
            // currentMouseTracker starts at -1, -1 with an empty element string until the first
            // mousemove. Each move stores pageX and pageY and the inner HTML of the ".js-tweet"
            // found inside the hovered container.
            String mouseTracker = @"
					(function() 
					{
						if($('body').find('[name=""twitterInAnAppMouseTracker""]').length == 0)
						{
							$('body').append('<script name=""twitterInAnAppMouseTracker"">var currentMouseTracker = { x: -1, y: -1, element: """" }; function trackMouse(element, e) { if(element != null) { var closestTweet = $(element).find("".js-tweet""); currentMouseTracker.element = $(closestTweet).html(); } currentMouseTracker.x = e.pageX; currentMouseTracker.y = e.pageY; } </script>');
						}

						return true;
					})
						
					();
			";
            JavascriptResponse response = await twitterBrowser.GetMainFrame().EvaluateScriptAsync(mouseTracker);
            if(response != null)
            {
                if(response.Result != null)
                {

                }
            }
        }

        /// <summary>
        /// Runs only when Configuration.IncludeHashTagsInReplies is true.
        /// </summary>
        private static async void InjectReplyHashtagTracker(IWebBrowser twitterBrowser)
        {
            if (Configuration.IncludeHashTagsInReplies == true)
            {
                // getHashTags splits the text on single spaces and keeps words that start with #.
                // For example, "hi #a #b" yields "#a #b". Clicking a reply link waits 250 ms, then
                // reads the text of that tweet's p.tweet-text. If any tags are found and the
                // inline reply textarea does not already contain the whole joined string, it
                // appends " #a #b " to the textarea. Every click binds another handler, so a reply
                // link inside repeatedly added nodes can fire more than once.
                String script = @"
					(function() 
					{
						if($('body').find('[name=""twitterInAnApp_ReplyHashtagChecker""]').length == 0)
						{
							$('body').append('<script name=""twitterInAnApp_ReplyHashtagChecker"">function getHashTags(sourceText) { var tagslistarr = sourceText.split("" ""); var foundTags = []; $.each(tagslistarr, function(index, value) { if (tagslistarr[index].indexOf(""#"") == 0) { foundTags.push(tagslistarr[index]); }}); return foundTags.join("" ""); } function CheckReplyToHashtags (replyToElement, tweetContainer) { $(replyToElement).on(""click"", function(e) { setTimeout(function() { ReplyToClicked(e.target, tweetContainer); }, 250); }); }; function ReplyToClicked(replyToElement, replyToContainer) { var tweetBody = $(replyToContainer).find(""p.tweet-text""); var replyTextAreaDiv = $(""div.js-inline-reply""); var tweetText = tweetBody.text();  var hashtags = getHashTags(tweetText);  if (hashtags.length > 0) {  var replyTextArea = replyTextAreaDiv.find(""textarea"");  if (replyTextArea.length > 0) { if ( replyTextArea.val().indexOf(hashtags) == -1 ) { replyTextArea.val(replyTextArea.val() + "" "" + hashtags + "" ""); } } } }; function checkReplyHashtag(modifiedElement) { modifiedElement = $(modifiedElement); $.each(modifiedElement.find("".js-tweet""), function () { var chirpContainer = $(this); var chirpContainerFooter = $(chirpContainer).find(""footer""); if (chirpContainerFooter.length > 0) { var replyToElement = $(chirpContainerFooter).find(""a.js-reply-action""); if(replyToElement.length > 0) { CheckReplyToHashtags(replyToElement, chirpContainer); }; }}); }; </script>');
						}

						return true;
					})
						
					();
			";

                JavascriptResponse response = await twitterBrowser.GetMainFrame().EvaluateScriptAsync(script);
                if(response != null)
                {
                    if(response.Result != null)
                    {

                    }
                }
            }
        }
    }
}
