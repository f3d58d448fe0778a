/*
 * Reads and writes key=value lines of config.ini in the program folder. GetConfig builds a
 * dictionary from the file, and SetINI rewrites matching lines in place and appends new keys, so
 * header or note lines keep their place.
 */
using System.Collections.Generic;
using System.IO;

namespace AutoUpdate.helper
{
    /// <summary>
    /// 读写程序目录下的 config.ini（key=value）
    /// </summary>
    public class ConfigIni
    {
        private static readonly string ConfigFile = Constant.AppDir + "config.ini";

        /// <summary>
        /// 读取配置
        /// </summary>
        /// <returns>配置字典，文件不存在时返回 null</returns>
        public static Dictionary<string, string> GetConfig()
        {
            if (!File.Exists(ConfigFile))
            {
                return null;
            }
            Dictionary<string, string> config = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(ConfigFile))
            {
                int index = line.IndexOf('=');
                // index > 0 skips lines with no '=' and lines starting with '=', so keys are never
                // empty. The split is on the first '=', so "A=b=c" gives the value "b=c", and a
                // later duplicate key wins.
                if (index > 0)
                {
                    config[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }
            return config;
        }

        /// <summary>
        /// 写回配置，保留文件中的其他行
        /// </summary>
        /// <param name="config">配置字典</param>
        public static void SetINI(Dictionary<string, string> config)
        {
            // The file must already exist, since File.ReadAllLines is called without a check.
            List<string> lines = new List<string>(File.ReadAllLines(ConfigFile));
            // Tracks keys not yet in the file: matched keys are removed and the rest are appended.
            // For example, {Startup:1, X:y} over "[App]","Startup=2" gives
            // "[App]","Startup=1","X=y".
            Dictionary<string, string> newValues = new Dictionary<string, string>(config);
            for (int i = 0; i < lines.Count; i++)
            {
                int index = lines[i].IndexOf('=');
                string key = index > 0 ? lines[i].Substring(0, index).Trim() : null;
                if (key != null && config.ContainsKey(key))
                {
                    lines[i] = key + "=" + config[key];
                    newValues.Remove(key);
                }
            }
            foreach (KeyValuePair<string, string> pair in newValues)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            File.WriteAllLines(ConfigFile, lines);
        }
    }
}
