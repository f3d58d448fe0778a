/*
 * Static helpers for file and folder I/O: formatting extensions and sizes, recursive copying,
 * creating, deleting and moving, listing and counting, reading and writing UTF-8 text, searching
 * by name or content, and backing up and restoring files. Most methods stand alone. CopyDirectory
 * recurses through CopyDirInfo into CopyFile, CopyFile uses Create to make the target folder, and
 * Create for a file goes through WriteFile. Error handling differs from method to method: some
 * swallow exceptions, some return false, some wrap the error in another exception type, and some
 * rethrow it.
 */
using System;
using System.IO;
using System.Data;
using System.Collections.Generic;

namespace AutoUpdate.helper
{
    /// <summary>
    /// With All, Create, Delete and Move match none of their branches and do nothing.
    /// </summary>
    public enum FsoMethod
    {
        Folder,
        File,
        All
    }

    /// <summary>
    /// 文件 IO 操作
    /// </summary>
    public class FSO
    {
        /// <summary>
        /// 获取文件的拓展名
        /// </summary>
        /// <param name="filename">文件名称</param>
        /// <returns>文件后缀名</returns>
        public static string GetExtension(string filename)
        {
            // Drops the dot and lowercases the result, e.g. "a.TAR.GZ" gives "gz"; a name with no
            // extension gives "".
            return Path.GetExtension(filename).Replace(".", "").ToLower();
        }

        /// <summary>
        /// 格式化文件大小显示
        /// </summary>
        /// <param name="fileSize">文件大小，单位 KB</param>
        /// <returns>显示大小的字符串</returns>
        public static string ConvertSizeToShow(int fileSize)
        {
            // byteNum is only used in the KB < 1 branch, so zero or negative input prints as
            // bytes, e.g. 0 gives "0B".
            long byteNum = fileSize * 1024;
            
            int KB = fileSize;

            if (KB < 1)
            {
                return byteNum.ToString() + "B";
            }
            else if (KB < 1024)
            {
                // For example, 500 gives "500KB".
                return KB.ToString() + "KB";
            }
            else
            {
                // At 1024 or more the value is shown in MB, e.g. 1536 gives 1.5, so "1.5MB".
                double MB = KB / 1024.0;
                if (MB < 1)
                {
                    return KB.ToString() + "KB";
                }
                else if (MB >= 1024)
                {
                    //GB
                    MB = MB / 1024;
                    // For example, 2097152 KB is 2048 MB, which gives "2.00GB"; only the GB branch
                    // is fixed to two decimals.
                    return MB.ToString("0.00") + "GB";
                }
                else
                {
                    // Unformatted, so 1500 KB prints as "1.46484375MB".
                    return MB.ToString() + "MB";
                }
            }
        }

        /// <summary>
        /// 复制目录及其子目录文件到指定的新目录
        /// </summary>
        /// <param name="oldDir">复制前的目录(物理路径)</param>
        /// <param name="newDir">复制后的新目录(物理路径)</param>
        /// <remarks>
        ///使用示例：FSO.CopyDirectory(
        /// @"d:/test/aa", @"c:/test_new/aa");
        /// </remarks>
        public static void CopyDirectory(string oldDir, string newDir)
        {
            DirectoryInfo dir = new DirectoryInfo(oldDir);
            // Starts the recursive copy from the source folder; an existing target folder is
            // reused, and files already in it are overwritten.
            CopyDirInfo(dir, newDir);
        }

        /// <summary>
        /// 复制目录及其文件 
        /// </summary>
        /// <param name="od">复制前的目录(物理路径)</param>
        /// <param name="newDir">复制后的目录(物理路径)</param>
        private static void CopyDirInfo(DirectoryInfo od, string newDir)
        {
            //在新目录下创建目录
            if (!FSO.DirIsExist(newDir))
            {
                // Creates the target folder before recursing, so every level exists before its
                // files are copied.
                FSO.Create(newDir, FsoMethod.Folder);
            }

            //子目录
            DirectoryInfo[] dirs = od.GetDirectories();
            foreach (DirectoryInfo d in dirs)
            {
                // Goes depth-first: the whole subtree of each child folder is copied before the
                // files at this level, into newDir joined with the child's name.
                CopyDirInfo(d, Path.Combine(newDir, d.Name));
            }
            
            //文件
            FileInfo[] files = od.GetFiles();
            foreach (FileInfo f in files)
            {
                CopyFile(f.FullName, Path.Combine(newDir, f.Name));
            }
           
        }
        /// <summary>
        /// 复制文件，如果文件已存在(FileMode.Create)则覆盖
        /// </summary>
        /// <param name="oldFile">复制前文件地址（物理路径）</param>
        /// <param name="newFile">复制后文件地址（物理路径）</param>
        public static void CopyFile(string oldFile, string newFile)
        {
            // Create turns any failure to make the parent folder into UnauthorizedAccessException;
            // the copy then overwrites an existing target.
            FSO.Create(System.IO.Directory.GetParent(newFile).ToString(), FsoMethod.Folder);
            System.IO.File.Copy(oldFile, newFile, true);
        }
        /// <summary>
        /// 复制文件，使用文件流，可以适用大文件
        /// </summary>
        /// <param name="oldPath">复制前文件地址（物理路径）</param>
        /// <param name="newPath">复制后新文件地址（物理路径）</param>
        public static bool CopyFileStream(string oldPath, string newPath)
        {
            try
            {
                // FileMode.Create truncates or creates the target; any exception while opening or
                // copying is caught and reported as false.
                System.IO.FileStream fileReader = new System.IO.FileStream(oldPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                System.IO.FileStream fileWriter = new System.IO.FileStream(newPath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(fileReader);
                System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter(fileWriter);
                binaryReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                // Copies one byte per loop until the source position reaches its length.
                while (binaryReader.BaseStream.Position < binaryReader.BaseStream.Length)
                {
                    binaryWriter.Write(binaryReader.ReadByte());
                }
                binaryReader.Close();
                binaryWriter.Close();

                fileReader.Close();

                fileWriter.Close();

                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 创建写入目录或文件
        /// </summary>
        /// <param name="file">文件名（目录名）（绝对物理路径）</param>
        /// <param name="method">enmu类型（1.File,0.Folder）</param>
        public static void Create(string file, FsoMethod method)
        {
            try
            {
                if (method == FsoMethod.File)
                {
                    // Writes an empty string through WriteFile, which creates missing folders and
                    // truncates an existing file to zero length.
                    FSO.WriteFile(@file, "");
                }
                else if (method == FsoMethod.Folder)
                {
                    // Only creates the folder when it is missing, so calling this again is
                    // harmless.
                    if (!System.IO.Directory.Exists(@file))
                    {
                        System.IO.Directory.CreateDirectory(@file);
                    }
                }
            }
            catch
            {
                // Every failure, whatever its cause, surfaces as this exception, and the original
                // error is not kept.
                throw new UnauthorizedAccessException("没有权限！");
            }
        }
        /// <summary>
        /// 清空文件或目录
        /// </summary>
        /// <param name="file">文件名（目录名）（绝对物理路径）</param>
        /// <param name="method">enmu类型（1.File,0.Folder）</param>
        public static void Delete(string file, FsoMethod method)
        {
            // Missing paths and all exceptions are ignored, so the caller gets no sign of failure.
            try
            {
                //删除文件
                if (method == FsoMethod.File && System.IO.File.Exists(@file))
                {
                    System.IO.File.Delete(@file);
                }
                //删除目录
                if (method == FsoMethod.Folder && System.IO.Directory.Exists(@file))
                {
                    // Deletes the folder together with everything in it.
                    System.IO.Directory.Delete(@file, true);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 获得当前目录下子目录和文件的个数
        /// </summary>
        /// <param name="d">DirectoryInfo对象</param>
        /// <returns>长度为3的long型数组(统计长度,目录下目录数量,目录下文件数量)</returns>
        private static long[] DirInfo(DirectoryInfo d)
        {
            //初始化DirInfo数组
            long[] DirInfoList = new long[3];
            //定义变量
            long Length = 0;
            long Folders = 0;
            long Files = 0;
            //文件
            FileInfo[] files = d.GetFiles();
            Files += files.Length;
            foreach (FileInfo f in files)
            {
                Length += f.Length;
            }
            //目录
            DirectoryInfo[] dirs = d.GetDirectories();
            Folders += dirs.Length;
            foreach (DirectoryInfo dd in dirs)
            {
                //计算该目录下的文件总长度
                Length += DirInfo(dd)[0];
                //计算所有目录数量
                Folders += DirInfo(dd)[1];
                //计算所有文件数量
                Files += DirInfo(dd)[2];
            }
            DirInfoList[0] = Length;
            DirInfoList[1] = Folders;
            DirInfoList[2] = Files;
            return DirInfoList;
        }
        /// <summary>
        /// 文件信息统计
        /// </summary>
        /// <param name="dir">目录</param>
        /// <returns>长度为3的long型数组(统计长度,目录数量,文件数量)</returns>
        public static long[] GetDirInfos(string dir)
        {
            DirectoryInfo d = new DirectoryInfo(@dir);
            // Public entry to DirInfo; a missing folder throws from GetFiles.
            return DirInfo(d);
        }
        /// <summary>
        /// 查找指定目录里的所有目录
        /// </summary>
        /// <param name="dir">目录的绝对路径</param>
        /// <returns>字符串返回</returns>
        public static string[] getDirs(string dir)
        {
            // Lists only the immediate subfolders; a missing folder gives an empty array instead
            // of throwing.
            if (FSO.DirIsExist(@dir))
            {
                return System.IO.Directory.GetDirectories(@dir);
            }
            return new string[] { };
        }
        /// <summary>
        /// 查找指定目录里的所有文件
        /// </summary>
        /// <param name="dir">目录的绝对路径</param>
        /// <returns>字符串返回</returns>
        public static string[] getFiles(string dir)
        {
            if (FSO.DirIsExist(@dir))
            {
                // Lists only files at the top level, with the same empty-array result for a
                // missing folder.
                return System.IO.Directory.GetFiles(@dir);
            }
            return new string[] { };
        }
        /// <summary>
        /// 递归查找目录下所有文件，包含隐藏文件。
        /// </summary>
        /// <param name="strDirectory">需要递归的目录的绝对路径</param>
        /// <returns>字符串列表类型[List<FileInfo>]返回</returns>
        public static List<FileInfo> GetAllFilesInDirectory(string strDirectory)
        {
            List<FileInfo> fileList = new List<FileInfo>();
            DirectoryInfo theFolder = new DirectoryInfo(strDirectory);
            //遍历文件
            FileInfo[] fileInfo = theFolder.GetFiles("*", System.IO.SearchOption.AllDirectories);
            foreach (FileInfo NextFile in fileInfo)
            {
                fileList.Add(NextFile);
            }
            return fileList;
        }

        /// <summary>
        /// 获取指定文件的大小
        /// </summary>
        /// <param name="filePath">文件的绝对路径</param>
        /// <returns>返回字符串类型</returns>
        public static string GetFileSize(string filePath)
        {
            FileInfo info = new FileInfo(@filePath);
            // Divides the byte count by 1024 as a float, e.g. 1536 bytes gives "1.5KB".
            return ((float)info.Length / 1024L).ToString() + "KB";
        }
        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="filename">文件的绝对路径</param>
        /// <returns>返回一个布尔值</returns>
        public static bool FileExists(string filename)
        {
            return System.IO.File.Exists(filename);
        }
        /// <summary>
        /// 判断目录是否存在
        /// </summary>
        /// <param name="file">目录的绝对路径</param>
        /// <returns>返回一个布尔值</returns>
        public static bool DirIsExist(string file)
        {
            return System.IO.Directory.Exists(@file);
        }
        /// <summary>
        /// 移动文件或者目录
        /// </summary>
        /// <param name="oldFile">移动前文件或者目录</param>
        /// <param name="newFile">移动后文件或者目录</param>
        /// <param name="method">移动的类型(Folder,File)</param>
        public static void Move(string oldFile, string newFile, FsoMethod method)
        {
            // Move throws if the source is missing, or if the target file or folder already
            // exists.
            if (method == FsoMethod.File)
            {
                System.IO.File.Move(@oldFile, @newFile);
            }
            if (method == FsoMethod.Folder)
            {
                System.IO.Directory.Move(@oldFile, @newFile);
            }
        }
        /// <summary>
        /// 读出静态HTML文本文件
        /// </summary>
        /// <param name="file">文件绝对路径</param>
        /// <param name="encoding">编码类型</param>
        /// <returns>返回文件内容</returns>
        public static string ReadFile(string file, System.Text.Encoding encoding)
        {
            string content = "";
            // The stream is opened outside the try, so a missing file throws to the caller, but a
            // read error only leaves the result as "".
            System.IO.FileStream fileReader = new System.IO.FileStream(@file, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.StreamReader streamReader = null;
            try
            {
                streamReader = new System.IO.StreamReader(fileReader, encoding);

                content = streamReader.ReadToEnd();
            }
            catch
            {
            }
            finally
            {
                if (streamReader != null)
                    streamReader.Dispose();

                if (fileReader != null)
                    fileReader.Dispose();
            }
            return content;
        }
        /// <summary>
        /// 提供的方法，可以替换指定目录中的文件内容。
        /// </summary>
        /// <param name="dir">替换搜索的目录路径</param>
        /// <param name="originalContent">需要替换的内容</param>
        /// <param name="newContent">替换最新的内容</param>
        public static void ReplaceFileContent(string dir, string originalContent, string newContent)
        {
            DirectoryInfo theFolder = new System.IO.DirectoryInfo(@dir);
            //遍历文件
            FileInfo[] fileInfo = theFolder.GetFiles("*.*", System.IO.SearchOption.AllDirectories);
            foreach (FileInfo fileNext in fileInfo)
            {
                System.IO.StreamReader sr = fileNext.OpenText();
                string sr_content = sr.ReadToEnd();
                sr.Dispose();
                if (sr_content.Contains(originalContent))
                {
                    FSO.WriteFile(fileNext.FullName, sr_content.Replace(originalContent, newContent));
                }
            }
        }
        /// <summary>
        /// 搜索文件里是否包含搜索的字符，然后返回文件的相应信息。
        /// </summary>
        /// <param name="dir">搜索的目录</param>
        /// <param name="searchPattern">搜索的字符</param>
        /// <returns>返回搜索到的文件,返回的datatable如以下列名: name, type, size, content_type, createTime, lastWriteTime</returns>
        public static DataTable SearchFileContent(string dir, string searchPattern)
        {
            DataTable dt = new DataTable();
            DirectoryInfo theFolder = new System.IO.DirectoryInfo(@dir);
            //初始化表的列名
            dt.Columns.Add("name");
            dt.Columns.Add("type");
            dt.Columns.Add("size", typeof(int));
            dt.Columns.Add("content_type");
            dt.Columns.Add("createTime", typeof(DateTime));
            dt.Columns.Add("lastWriteTime", typeof(DateTime));

            //遍历文件
            FileInfo[] fileInfo = theFolder.GetFiles("*.*", System.IO.SearchOption.AllDirectories);
            foreach (FileInfo fileNext in fileInfo)
            {
                // A row is created for every file but only added when the content matches.
                DataRow dr = dt.NewRow();

                System.IO.StreamReader sr = fileNext.OpenText();
                string sr_content = sr.ReadToEnd();
                sr.Dispose();
                if (sr_content.Contains(searchPattern))
                {
                    // name is the path relative to dir, e.g. dir "C:\site" and file
                    // "C:\site\a\b.html" give "\a\b.html"; type is always "2".
                    dr[0] = fileNext.FullName.Remove(0, theFolder.FullName.Length);
                    dr[1] = "2";
                    dr[2] = fileNext.Length;
                    dr[3] = fileNext.Extension.Replace(".", "");
                    dr[4] = fileNext.CreationTime;
                    dr[5] = fileNext.LastWriteTime;
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }
        /// <summary>
        /// 搜索指定的文件，然后返回文件的相应信息。
        /// </summary>
        /// <param name="dir">搜索的目录</param>
        /// <param name="searchPattern">搜索的字符</param>
        /// <returns>返回搜索到的文件,返回的datatable如以下列名: name, type, size, content_type, createTime, lastWriteTime</returns>
        public static DataTable SearchFiles(string dir, string searchPattern)
        {
            DataTable dt = new DataTable();
            DirectoryInfo theFolder = new System.IO.DirectoryInfo(@dir);
            //初始化表的列名
            dt.Columns.Add("name");
            dt.Columns.Add("type");
            dt.Columns.Add("size", typeof(int));
            dt.Columns.Add("content_type");
            dt.Columns.Add("createTime", typeof(DateTime));
            dt.Columns.Add("lastWriteTime", typeof(DateTime));

            //遍历文件
            FileInfo[] fileInfo = theFolder.GetFiles(searchPattern, System.IO.SearchOption.AllDirectories);
            foreach (FileInfo fileNext in fileInfo)
            {
                DataRow dr = dt.NewRow();

                dr[0] = fileNext.FullName.Remove(0, theFolder.FullName.Length);
                dr[1] = "2";
                dr[2] = fileNext.Length;
                dr[3] = fileNext.Extension.Replace(".", "");
                dr[4] = fileNext.CreationTime;
                dr[5] = fileNext.LastWriteTime;
                dt.Rows.Add(dr);
            }
            return dt;
        }
        /// <summary>
        /// 写入静态文件（以UTF-8格式）
        /// </summary>
        /// <param name="file">保存的文件名（绝对路径）</param>
        /// <param name="fileContent">静态文件内容</param>
        /// <returns>返回写入文件成功的内容</returns>
        public static string WriteFile(string file, string fileContent)
        {
            string writeContent = string.Empty;

            //如果目录不存在，创建目录
            FileInfo fiDir = new FileInfo(@file);
            // Creates any missing parent folders before opening the file.
            if (!System.IO.Directory.Exists(fiDir.DirectoryName))
            {
                System.IO.Directory.CreateDirectory(fiDir.DirectoryName);
            }


            // FileMode.Create truncates an existing file, so this overload always replaces the
            // whole file.
            System.IO.FileStream fileWriter = new System.IO.FileStream(@file, System.IO.FileMode.Create, System.IO.FileAccess.Write);

            System.IO.StreamWriter sw = new System.IO.StreamWriter(fileWriter, System.Text.Encoding.GetEncoding("utf-8"));
            try
            {
                sw.Write(fileContent);
                writeContent = fileContent;
            }
            catch (Exception ex)
            {
                // A write failure is rethrown as FileNotFoundException carrying the original
                // exception's text.
                throw new System.IO.FileNotFoundException(ex.ToString());
            }
            finally
            {
                sw.Flush();
                fileWriter.Flush();

                sw.Close();
                fileWriter.Close();
            }
            // Returns the content that was written, which equals fileContent once the write has
            // succeeded.
            return writeContent;
        }
        /// <summary>
        /// 追加文件，如果文件不存在则创建，编码为UTF-8
        /// </summary>
        /// <param name="file">保存的文件名（绝对路径）</param>
        /// <param name="fileContent">静态文件内容</param>
        /// <param name="append">追加</param>
        public static void WriteFile(string file, string fileContent, bool append)
        {
            //如果目录不存在，创建目录
            FileInfo fiDir = new FileInfo(@file);
            if (!System.IO.Directory.Exists(fiDir.DirectoryName))
            {
                System.IO.Directory.CreateDirectory(fiDir.DirectoryName);
            }

            System.IO.StreamWriter sw = null;
            //false表示要覆盖当前文件
            try
            {
                // append true adds to the end of the file and false replaces it; a file that does
                // not exist is created either way.
                sw = new System.IO.StreamWriter(@file, append, System.Text.Encoding.GetEncoding("utf-8"));

                sw.Write(fileContent);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (sw != null)
                {
                    sw.Flush();
                    sw.Close();
                }
            }
        }
        /// <summary>
        /// 检查文件名是否为图片型文件
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <returns>返回一个布尔型值.</returns>
        public static bool IsImgFilename(string filename)
        {
            filename = filename.Trim();
            // A name with no dot, or one that ends in a dot, has no extension and is never an
            // image.
            if (filename.EndsWith(".") || filename.IndexOf(".") == -1)
            {
                return false;
            }
            // Takes the text after the last dot and compares it without regard to case, e.g. "
            // photo.JPG " gives "jpg", which is true, and "a.tar" is false.
            string extname = filename.Substring(filename.LastIndexOf(".") + 1).ToLower();
            return (extname == "jpg" || extname == "jpeg" || extname == "png" || extname == "bmp" || extname == "gif");
        }

        #region ===================== 备份与恢复文件 =====================

        public static bool BackupFile(string sourceFileName, string destFileName, bool overwrite)
        {
            // A missing source always throws, whatever overwrite is set to.
            if (!File.Exists(sourceFileName))
            {
                throw new FileNotFoundException(sourceFileName + "文件不存在！");
            }
            // When overwrite is false and the target exists, returns false and copies nothing.
            if (!overwrite)
            {
                if (File.Exists(destFileName))
                {
                    return false;
                }
            }

            try
            {
                // Past the check above, an existing target may always be overwritten, so true is
                // passed here.
                File.Copy(sourceFileName, destFileName,true);
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 备份文件。
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="destFileName"></param>
        public static bool BackupFile(string sourceFileName, string destFileName)
        {
            // Always overwrites an existing backup.
            return BackupFile(sourceFileName, destFileName, true);
        }
        /// <summary>
        /// 恢复文件，同时备份目录文件
        /// </summary>
        /// <param name="backupFileName"></param>
        /// <param name="targetFileName"></param>
        public static bool RestoreFile(string backupFileName, string targetFileName, string backupTargetFileName)
        {
            try
            {
                if (!File.Exists(backupFileName))
                {
                    throw new FileNotFoundException(backupFileName + "文件不存在！");
                }
                // With a backup path given, the current target must exist and is copied there
                // first; with null, the target may be missing, since File.Delete ignores a missing
                // file.
                if (backupTargetFileName != null)
                {
                    if (!File.Exists(targetFileName))
                    {
                        throw new FileNotFoundException(targetFileName + "文件不存在！无法备份此文件！");
                    }
                    File.Copy(targetFileName, backupTargetFileName, true);
                }
                // Deletes the target before copying, because this File.Copy call does not
                // overwrite.
                File.Delete(targetFileName);
                File.Copy(backupFileName, targetFileName);

            }
            catch (Exception e)
            {
                throw e;
            }
            // Returns true on success; every failure is rethrown instead of returning false.
            return true;
        }
        #endregion
    }
}
