using SharpCompress.Archives;
using SharpCompress.Common;

namespace AutoUpdate.helper
{
    /// <summary>
    /// 压缩包操作
    /// </summary>
    public class ZipClass
    {
        /// <summary>
        /// 解压 rar 或 zip 文件到指定目录，保留目录结构并覆盖已有文件
        /// </summary>
        /// <param name="file">压缩包（物理路径）</param>
        /// <param name="outDir">解压目录（物理路径）</param>
        public static void UnRarOrZipFile(string file, string outDir)
        {
            FSO.Create(outDir, FsoMethod.Folder);
            using (IArchive archive = ArchiveFactory.Open(file))
            {
                archive.WriteToDirectory(outDir, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
            }
        }
    }
}
