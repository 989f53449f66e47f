/*
 * Holds fixed names for the log, the service folder and the XML files. It reads the main folder
 * from the application's appSettings.
 */
using System.Configuration;

namespace com.obrefen.mivatia.beautywall.core
{
    public static class Standard
    {
        public const string LogEventLogName = "UpdatingUpdator";
        public const string ServiceFolder = "UpdateService";
        public const string InfoFilename = "UpdateInfo.xml";
        public const string UpdateAtFilename = "UpdateAt.xml";
        public const string ProcessUpdateService = "UpdateService";

        public static string MainFolderPath
        {
            // Returns null when the key is absent. Callers append file names directly, so the
            // value needs a trailing separator.
            get { return ConfigurationManager.AppSettings["MainFolderPath"]; }
        }
    }
}
