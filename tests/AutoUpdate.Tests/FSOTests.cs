/*
 * Exercises the FSO file helpers against a fresh temporary folder. xUnit builds a new instance for
 * each test, so the constructor makes a uniquely named directory and Dispose deletes it with all
 * its contents. Put writes a file there after creating its parent folders. The asserts state the
 * expected results, including relative names and sizes in DataTable rows and the return values of
 * backup, restore and copy calls.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using AutoUpdate.helper;
using Xunit;

namespace AutoUpdate.Tests
{
    public class FSOTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public FSOTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string Put(string name, string content)
        {
            string file = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
            return file;
        }

        [Fact]
        public void Copy_DirectoryFileAndFileStream()
        {
            Put("src/a.txt", "a");
            Put("src/sub/b.txt", "b");

            // The two calls differ only in the trailing slash on the source, and both must give
            // the same tree at the target.
            FSO.CopyDirectory(dir + "/src", dir + "/dst");
            FSO.CopyDirectory(dir + "/src/", dir + "/dstTrailing");
            // The folders one/two do not exist, so CopyFile is expected to create them.
            FSO.CopyFile(dir + "/src/a.txt", dir + "/one/two/a.txt");
            bool copied = FSO.CopyFileStream(dir + "/src/sub/b.txt", dir + "/b.txt");

            Assert.Equal("a", File.ReadAllText(dir + "/dst/a.txt"));
            Assert.Equal("b", File.ReadAllText(dir + "/dst/sub/b.txt"));
            Assert.Equal("a", File.ReadAllText(dir + "/dstTrailing/a.txt"));
            Assert.Equal("b", File.ReadAllText(dir + "/dstTrailing/sub/b.txt"));
            Assert.Equal("a", File.ReadAllText(dir + "/one/two/a.txt"));
            Assert.True(copied);
            Assert.Equal("b", File.ReadAllText(dir + "/b.txt"));
        }

        [Fact]
        public void CreateDeleteAndMove()
        {
            // The parent folder made does not exist beforehand, so creating the file also has to
            // create it.
            FSO.Create(dir + "/made/new.txt", FsoMethod.File);
            FSO.Create(dir + "/folder/sub", FsoMethod.Folder);
            FSO.Move(dir + "/made/new.txt", dir + "/moved.txt", FsoMethod.File);
            FSO.Move(dir + "/folder", dir + "/movedFolder", FsoMethod.Folder);

            Assert.True(File.Exists(dir + "/moved.txt"));
            Assert.False(File.Exists(dir + "/made/new.txt"));
            Assert.True(Directory.Exists(dir + "/movedFolder/sub"));
            Assert.False(Directory.Exists(dir + "/folder"));

            FSO.Delete(dir + "/moved.txt", FsoMethod.File);
            FSO.Delete(dir + "/movedFolder", FsoMethod.Folder);

            Assert.False(File.Exists(dir + "/moved.txt"));
            Assert.False(Directory.Exists(dir + "/movedFolder"));
        }

        [Fact]
        public void ReadAndWrite()
        {
            string file = dir + "/text/a.txt";

            Assert.Equal("first", FSO.WriteFile(file, "first"));
            // true appends, so the file reads "first second"; the false below writes b.txt without
            // appending.
            FSO.WriteFile(file, " second", true);
            FSO.WriteFile(dir + "/text/b.txt", "old value", false);
            // Called on the folder, the replacement reaches b.txt inside it.
            FSO.ReplaceFileContent(dir + "/text", "old", "new");

            Assert.Equal("first second", FSO.ReadFile(file, Encoding.UTF8));
            Assert.Equal("new value", FSO.ReadFile(dir + "/text/b.txt", Encoding.UTF8));
        }

        [Fact]
        public void Search()
        {
            Put("a.txt", "needle here");
            Put("sub/b.txt", "nothing");
            Put("sub/c.log", "a needle");

            DataTable files = FSO.SearchFiles(dir, "*.txt");
            DataTable content = FSO.SearchFileContent(dir, "needle");

            // SearchFiles reaches into sub, and names are given relative to dir with a leading
            // "/".
            Assert.Equal(new[] { "/a.txt", "/sub/b.txt" }, Names(files));
            // Content search ignores the extension: c.log matches, and b.txt does not.
            Assert.Equal(new[] { "/a.txt", "/sub/c.log" }, Names(content));
            // 8 is the byte length of "a needle".
            Assert.Equal(8, content.Select("name = '/sub/c.log'")[0]["size"]);
            // getDirs and getFiles list only the top level, so sub/b.txt is absent here.
            // GetAllFilesInDirectory counts all three files, and a missing folder gives an empty
            // list.
            Assert.Equal(new[] { dir + "/sub" }, FSO.getDirs(dir));
            Assert.Equal(new[] { dir + "/a.txt" }, FSO.getFiles(dir));
            Assert.Empty(FSO.getFiles(dir + "/missing"));
            Assert.Equal(3, FSO.GetAllFilesInDirectory(dir).Count);
        }

        /// <summary>
        /// Row order is not fixed, so names are sorted ordinally before comparing.
        /// </summary>
        private static string[] Names(DataTable table)
        {
            string[] names = new string[table.Rows.Count];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = (string)table.Rows[i]["name"];
            }
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }

        [Fact]
        public void Information()
        {
            Put("a.txt", new string('a', 2048));
            Put("sub/b.txt", "bb");
            Put("sub/deep/c.txt", "ccc");

            // 2053 is 2048 + 2 + 3 bytes over all files, followed by the two folders sub and
            // sub/deep and the three files.
            Assert.Equal(new long[] { 2053, 2, 3 }, FSO.GetDirInfos(dir));
            Assert.Equal("2KB", FSO.GetFileSize(dir + "/a.txt"));
            Assert.Equal("txt", FSO.GetExtension("/x/Notes.TXT"));
            // Surrounding spaces and upper case still match; a name ending in "." has no extension
            // and is not an image.
            Assert.True(FSO.IsImgFilename(" photo.JPG "));
            Assert.False(FSO.IsImgFilename("notes.txt"));
            Assert.False(FSO.IsImgFilename("photo."));
            Assert.True(FSO.FileExists(dir + "/a.txt"));
            Assert.True(FSO.DirIsExist(dir + "/sub"));
        }

        [Fact]
        public void ConvertSizeToShow_Units()
        {
            // The expected strings read the argument as kilobytes: 1023 stays KB, 2048 is 2MB, and
            // 1536*1024 is 1.5 GB with two decimals in the current culture.
            Assert.Equal("0B", FSO.ConvertSizeToShow(0));
            Assert.Equal("1023KB", FSO.ConvertSizeToShow(1023));
            Assert.Equal("2MB", FSO.ConvertSizeToShow(2048));
            Assert.Equal((1.5).ToString("0.00") + "GB", FSO.ConvertSizeToShow(1536 * 1024));
        }

        [Fact]
        public void BackupAndRestore()
        {
            string file = Put("app.ini", "v1");
            Assert.True(FSO.BackupFile(file, dir + "/app.bak"));
            File.WriteAllText(file, "v2");

            // The third argument receives the current content "v2" before the backup is restored.
            // A null third argument below restores without keeping a copy.
            Assert.True(FSO.RestoreFile(dir + "/app.bak", file, dir + "/app.v2"));
            Assert.Equal("v1", File.ReadAllText(file));
            Assert.Equal("v2", File.ReadAllText(dir + "/app.v2"));

            File.WriteAllText(file, "v3");
            Assert.True(FSO.RestoreFile(dir + "/app.v2", file, null));
            Assert.Equal("v2", File.ReadAllText(file));
        }

        [Fact]
        public void ErrorPaths()
        {
            string file = Put("app.ini", "new");
            string target = Put("app.bak", "kept");

            // With false as the third argument, an existing target is kept and the call reports
            // false. A missing source throws, while CopyFileStream reports it as false.
            Assert.False(FSO.BackupFile(file, target, false));
            Assert.Equal("kept", File.ReadAllText(target));
            Assert.Throws<FileNotFoundException>(() => FSO.BackupFile(dir + "/missing.ini", target));
            Assert.Throws<FileNotFoundException>(() => FSO.RestoreFile(dir + "/missing.bak", file, null));
            Assert.False(FSO.CopyFileStream(dir + "/missing.ini", dir + "/copy.ini"));
        }
    }
}
