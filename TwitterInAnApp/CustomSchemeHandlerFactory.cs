/*
 * Answers the custom:// scheme with the file of the application folder that the address names by
 * host and path (custom://twitterinanappcustom.css gives <app folder>/twitterinanappcustom.css),
 * with its MIME type; null where there is no such file.
 */
using System;
using System.IO;
using CefSharp;

namespace TwitterInAnApp
{
	public class CustomSchemeHandlerFactory : ISchemeHandlerFactory
	{
		public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
		{
			var uri = new Uri(request.Url);

			string relativePath = (uri.Host + uri.AbsolutePath).TrimEnd('/').Replace('/', Path.DirectorySeparatorChar);

			string fileName = Path.Combine(ApplicationUtility.ApplicationPath(), relativePath);

			if (File.Exists(fileName))
			{
				return ResourceHandler.FromFilePath(fileName, ResourceHandler.GetMimeType(Path.GetExtension(fileName)));
			}

			return null;
		}
	}
}
