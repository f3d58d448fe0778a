using System;

namespace AutoUpdate.helper
{
    /// <summary>
    /// 常量
    /// </summary>
    public class Constant
    {
        /// <summary>
        /// 程序所在目录（带结尾分隔符）
        /// </summary>
        public static readonly string AppDir = AppDomain.CurrentDomain.BaseDirectory;
    }
}
