/*
 * Reads the AppName and AppDesc appSettings entries, returning null for an absent key.
 */
using System.Configuration;

namespace Agent
{
    public static class HelperAing
    {
        public static string GetAppName()
        {
            return ConfigurationManager.AppSettings["AppName"];
        }

        public static string GetAppDesc()
        {
            return ConfigurationManager.AppSettings["AppDesc"];
        }
    }
}
