/*
 * Supplies shared helpers for appending timestamped lines to a daily log file and for loading the
 * JSON settings file beside the executable, each guarded by its own lock.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;

namespace ObdeNex.GCallerID
{
    public static class Config
    {
        private static object locker = new object();
        public static void log(string logMesaji)
        {
            string applicationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string logDir = applicationPath + @"\logs\callerid";
            if(!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }
            // One file per day, named by the dd-MM-yyyy date plus _gcaller_log.txt.
            string logFilePath = logDir + @"\" + DateTime.Today.ToString("dd-MM-yyyy") + "_gcaller_log.txt";
            // Serializes appends from threads in this process to the same file.
            lock(locker)
            {
                using (StreamWriter sw = new StreamWriter(logFilePath, true))
                {
                    sw.WriteLine(DateTime.Now.ToString("dd-MM-yyyy HH:mm") + " : " + logMesaji);
                    return;
                }
            }
        }
        private static object config_locker = new object();
        public static ConfigEntities get() {
            lock (config_locker)
            {
                string applicationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string configFilePath = applicationPath + @"\callerid.json";
                if (!File.Exists(configFilePath))
                {
                    // A missing file is replaced by a default whose callerid array is null, so no
                    // endpoint is found until the file is edited.
                    File.WriteAllText(configFilePath, JsonConvert.SerializeObject(new ConfigEntities()));
                }
                return JsonConvert.DeserializeObject<ConfigEntities>(File.ReadAllText(configFilePath));
            }
        }
    }
}
