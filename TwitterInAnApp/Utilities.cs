/*
 * Returns the application version string, either with no argument or for a given assembly, in both
 * cases from ApplicationAssemblyUtility.GetApplicationVersionNumber.
 */
namespace TwitterInAnApp
{
    public static class Utilities
    {
        public static string BuildVersion()
        {
            return ApplicationAssemblyUtility.GetApplicationVersionNumber();
        }

        public static string BuildVersion(System.Reflection.Assembly sourceAssembly)
        {
            return ApplicationAssemblyUtility.GetApplicationVersionNumber(sourceAssembly);
        }
    }
}
