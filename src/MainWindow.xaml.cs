/*
 * Runs the startup step of an updater: it calls KillProcess.Clear for the main and companion apps,
 * reads the config, and either starts the update on a worker thread (startup value "2") or
 * launches the main app at once. The worker unpacks the main update zip into update/main under the
 * app directory, copies each extracted file back into the app directory, and sets the startup
 * value to "1" only if every step succeeded. UI updates and the final launch are posted to the
 * Dispatcher, because the worker thread cannot touch controls itself. The config dictionary is
 * shared by both threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using AutoUpdate.helper;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace AutoUpdate
{
    public partial class MainWindow : Window
    {
        private Dictionary<string, string> config;
        /// <summary>
        /// Holds the worker that runs Updating; it is started but never joined.
        /// </summary>
        private Thread thread=null;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PbUpdateProgress.Value = 0;
            string mainAppName = UseUpdating.MainApp_Val;
            string jellyAppName = UseUpdating.JellyApp_Val;
            try
            {
                // Any exception here is swallowed, so the update or launch still goes ahead.
                KillProcess.Clear(Constant.AppDir, new string[] { mainAppName, jellyAppName });
            }
            catch { }
            config = ConfigIni.GetConfig();

            // A null config, a missing key or any value other than exactly "2" skips the update
            // and launches the main app.
            if (config != null && config.ContainsKey(UseUpdating.Startup_Key) && config[UseUpdating.Startup_Key] == "2")
            {
                thread = new Thread(new ThreadStart(Updating));
                thread.Start();
            }
            else
            {
                RunMainApp();
            }
        }

        private void Updating()
        {
            bool zipExists = FSO.FileExists(UseUpdating.MainAppUpdateZip);
            // With no zip the config is not touched, so a startup value of "2" stays in place for
            // the next run.
            if(!zipExists)
            {
                RunMainApp();
                return;
            }

            //解压更新文件
            SetProgress(10);
            string outDir=Constant.AppDir + "update/main";
            List<FileInfo> sourceFileList=new List<FileInfo>();
            bool isUpdated = true;
            // If extraction or listing throws, sourceFileList stays empty, so the copy loop does
            // nothing and isUpdated is false.
            try
            {
                ZipClass.UnRarOrZipFile(UseUpdating.MainAppUpdateZip, outDir);

                //循环更新其他文件
                sourceFileList = FSO.GetAllFilesInDirectory(outDir);
            }
            catch { isUpdated = false; }
            Thread.Sleep(800);
            SetProgress(50);

            //Begin Copy
            string sourceFile = string.Empty;
            string desFile = string.Empty;
            string tmpstr = string.Empty;
            string dataStr = @"\data\";
            foreach (FileInfo file in sourceFileList)
            {
                sourceFile = file.FullName;
                tmpstr = sourceFile.Replace(Constant.AppDir, "");
                // Files under a data folder keep their path from data on, e.g.
                // "update\main\data\cfg\a.ini" becomes "data\cfg\a.ini"; any other file lands in
                // the app root by name alone, e.g. "update\main\lib\b.dll" becomes "b.dll".
                if (tmpstr.Contains(dataStr))
                {
                    desFile = tmpstr.Substring(tmpstr.IndexOf(dataStr));
                    desFile = desFile.TrimStart('\\');
                }
                else
                {
                    desFile = file.Name;
                }
                
                try
                {
                    // CopyFile creates the parent folder and overwrites; a failed copy marks the
                    // update failed, but the loop goes on with the remaining files.
                    FSO.CopyFile(sourceFile, (Constant.AppDir + desFile));
                }
                catch { isUpdated = false; }
            }

            //更新完成把配置文件修改成：成功不更新（0:关闭软件,1:成功不更新,2:更新）；解压或复制失败时保留 2，下次启动重试
            Thread.Sleep(1000);
            SetProgress(80);
            if (isUpdated)
            {
                // config is non-null here, because Updating only starts after the "2" check.
                config[UseUpdating.Startup_Key] = "1";
                ConfigIni.SetINI(config);
            }

            Thread.Sleep(1000);
            SetProgress(99);
            RunMainApp();
        }

        private void RunMainApp()
        {
            // RunMainApp is called from the UI thread and from the worker, so it posts to the
            // Dispatcher; a main-app name in config overrides the default.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                string mainAppName = UseUpdating.MainApp_Val;
                string mainAppKey = UseUpdating.MainApp_Key;
                if (config != null && config.ContainsKey(mainAppKey))
                {
                    mainAppName=config[mainAppKey];
                }
                Tools.RunExe(Constant.AppDir + mainAppName);
                // The updater exits as soon as the main app has been started.
                App.Current.Shutdown();
            }));
        }

        /// <summary>
        /// 设置处理更新进度条
        /// </summary>
        /// <param name="progress"></param>
        private void SetProgress(int progress)
        {
            // Posted asynchronously, so the Thread.Sleep calls in Updating are what keep each
            // progress step on screen.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                PbUpdateProgress.Value = progress;
                TxtUpdateProgress.Text = "软件正在更新(" + progress + "%)";
            }));
        }
    }
}
