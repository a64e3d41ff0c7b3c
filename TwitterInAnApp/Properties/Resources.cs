/*
 * The program's strings, read from Properties/Resources.resx.
 */
using System.Resources;

namespace TwitterInAnApp.Properties
{
	internal static class Resources
	{
		/// <summary>
		/// Created on first use by the ResourceManager getter, then reused by every string
		/// property.
		/// </summary>
		private static ResourceManager _resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (_resourceManager == null)
				{
					// The base name must match the embedded resources' full name, or lookups fail.
					_resourceManager = new ResourceManager("TwitterInAnApp.Properties.Resources", typeof(Resources).Assembly);
				}
				return _resourceManager;
			}
		}

		/// <summary>
		/// Each property looks its string up again on every read, and a key absent from the
		/// resources gives null.
		/// </summary>
		internal static string NoNewActivityText { get { return ResourceManager.GetString("NoNewActivityText"); } }

		internal static string NewActivityText { get { return ResourceManager.GetString("NewActivityText"); } }

		internal static string CloseButtonText { get { return ResourceManager.GetString("CloseButtonText"); } }

		internal static string ExitButtonText { get { return ResourceManager.GetString("ExitButtonText"); } }
	}
}
