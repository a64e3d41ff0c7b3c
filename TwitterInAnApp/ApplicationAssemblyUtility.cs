/*
 * The version of the entry assembly, or of a given one, as "major.minor.build.revision".
 */
using System.Reflection;

namespace TwitterInAnApp
{
	public static class ApplicationAssemblyUtility
	{
		public static string GetApplicationVersionNumber()
		{
			return GetApplicationVersionNumber(Assembly.GetEntryAssembly());
		}

		public static string GetApplicationVersionNumber(Assembly sourceAssembly)
		{
			return sourceAssembly.GetName().Version.ToString();
		}
	}
}
