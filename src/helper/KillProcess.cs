/*
 * Ends every running process whose executable path equals dir plus one of the given file names,
 * compared case-insensitively, and waits for each to exit before checking the next process.
 */
using System;
using System.Diagnostics;

namespace AutoUpdate.helper
{
    /// <summary>
    /// 结束进程
    /// </summary>
    public class KillProcess
    {
        /// <summary>
        /// 结束指定目录下正在运行的程序
        /// </summary>
        /// <param name="dir">程序所在目录（带结尾分隔符）</param>
        /// <param name="names">程序文件名</param>
        public static void Clear(string dir, string[] names)
        {
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    // Reading MainModule can throw for processes this one cannot inspect; the
                    // empty catch skips those and goes on.
                    string fileName = process.MainModule.FileName;
                    foreach (string name in names)
                    {
                        if (string.Equals(fileName, dir + name, StringComparison.OrdinalIgnoreCase))
                        {
                            process.Kill();
                            process.WaitForExit();
                            break;
                        }
                    }
                }
                catch { }
            }
        }
    }
}
