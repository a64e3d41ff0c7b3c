/*
 * Looks for a newer version of the program. The app setting VersionCheckUrl names a text whose
 * first line is the latest version and whose second line is the URL of its zip; a version above
 * the running one is new. No setting, a failed read or a version that doesn't parse gives no new
 * version.
 */
using System;
using System.Net;

namespace TwitterInAnApp
{
	public static class VersionChecker
	{
		public class VersionState
		{
			public bool IsNewVersion { get; set; }
			public string Version { get; set; }
			public string Url { get; set; }
		}

		public static VersionState CheckVersion()
		{
			var state = new VersionState();

			try
			{
				string checkUrl = ConfigurationReader.ConfigurationReader.GetAppSetting("VersionCheckUrl");

				if (!string.IsNullOrEmpty(checkUrl))
				{
					string[] lines;

					using (var client = new WebClient())
					{
						lines = client.DownloadString(checkUrl).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
					}

					Version latestVersion;

					if (lines.Length > 1 && Version.TryParse(lines[0].Trim(), out latestVersion))
					{
						state.Version = latestVersion.ToString();
						state.Url = lines[1].Trim();
						state.IsNewVersion = latestVersion > new Version(Utilities.BuildVersion());
					}
				}
			}
			catch (Exception)
			{
				//No new version when the check fails
			}

			return state;
		}
	}
}
