namespace AutoUpdate.helper
{
    /// <summary>
    /// 更新用到的配置键和文件名
    /// </summary>
    public class UseUpdating
    {
        /// <summary>
        /// 配置文件中的启动状态键（0:关闭软件,1:成功不更新,2:更新）
        /// </summary>
        public const string Startup_Key = "Startup";

        /// <summary>
        /// 配置文件中的主程序键
        /// </summary>
        public const string MainApp_Key = "MainApp";

        /// <summary>
        /// 默认主程序文件名
        /// </summary>
        public const string MainApp_Val = "Main.exe";

        /// <summary>
        /// 默认辅助程序文件名
        /// </summary>
        public const string JellyApp_Val = "Jelly.exe";

        /// <summary>
        /// 主程序更新包
        /// </summary>
        public static readonly string MainAppUpdateZip = Constant.AppDir + "update/main.zip";
    }
}
