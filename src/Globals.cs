/*
 * Holds the app-wide settings as static fields with in-code defaults and saves them to an INI file
 * under the shared data folder. ReadPreferences loads every key back into the fields, and
 * WritePreferences saves them, using the same "Player" and "Clock" sections.
 */
using System.IO;
using System.Windows.Forms;

namespace dummyReader
{
    public class Globals
    {
        // connection settings
        public static string playerIP = "127.0.0.1";
        public static int playerPort = 8108;
        public static string channel = string.Empty;
        public static string project = string.Empty;
        public static string scene = string.Empty;

        // mode
        public static bool enabled = false;

        // clock settings
        public static int clockInterval = 8;
        public static string clockFormat = "h:mm:ss tt";

        public static string timezones = string.Empty;

        // data dir
        public static string dataDir = Directory.CreateDirectory(Application.CommonAppDataPath).Parent.FullName;

        // settings file
        private static string settingsINI = dataDir + "\\settings.ini";

        public static void ReadPreferences()
        {
            if (File.Exists(settingsINI) == false)
            {
                // With no file yet, the current defaults are saved and nothing is read.
                WritePreferences(); return;
            }

            BLSoft.IniFile data = new BLSoft.IniFile(settingsINI);

            // Each current field value is passed as the third argument, so a key missing from the
            // file can fall back to the in-code default.
            playerIP = data.ReadValue("Player", "IP", playerIP);
            playerPort = data.ReadValue("Player", "Port", playerPort);

            channel = data.ReadValue("Clock", "Channel", channel);
            project = data.ReadValue("Clock", "Project", project);
            scene = data.ReadValue("Clock", "Scene", scene); 
            timezones = data.ReadValue("Clock", "Timezones", timezones);
            clockFormat = data.ReadValue("Clock", "Format", clockFormat);
            clockInterval = data.ReadValue("Clock", "Read Interval", clockInterval);
            enabled = data.ReadValue("Clock", "Enabled", enabled);
        }

        public static void WritePreferences()
        {
            // Keep these keys in step with ReadPreferences when adding a setting.
            BLSoft.IniFile data = new BLSoft.IniFile(settingsINI);

            data.WriteValue("Player", "IP", playerIP);
            data.WriteValue("Player", "Port", playerPort);

            data.WriteValue("Clock", "Channel", channel);
            data.WriteValue("Clock", "Project", project);
            data.WriteValue("Clock", "Scene", scene);
            data.WriteValue("Clock", "Timezones", timezones);
            data.WriteValue("Clock", "Format", clockFormat);
            data.WriteValue("Clock", "Read Interval", clockInterval);
            data.WriteValue("Clock", "Enabled", enabled);
        }
    }
}
