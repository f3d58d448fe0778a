using System.Diagnostics;

namespace AutoUpdate.helper
{
    /// <summary>
    /// 工具类
    /// </summary>
    public class Tools
    {
        /// <summary>
        /// 运行程序
        /// </summary>
        /// <param name="path">程序路径（物理路径）</param>
        public static void RunExe(string path)
        {
            Process.Start(path);
        }
    }
}
