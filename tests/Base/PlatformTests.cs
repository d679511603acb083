using System;
using System.IO;
using System.Text;
using Base;
using Base.Files;
using Xunit;

namespace Tests.Base
{
    public class PlatformTests
    {
        public PlatformTests()
        {
            Platform.SetPlatform(new PlatformWin());
        }

        /// <summary>
        /// Settings saved through the registry store read back, typed, in a new manager of the
        /// same group; a group never saved reads as not found.
        /// </summary>
        [Fact]
        public void ConfigurationSavesAndLoads()
        {
            string group = @"Settings\BaseTest" + Guid.NewGuid().ToString("N");
            ConfigurationManager cm = Platform.GetConfigurationManager(group);
            Assert.False(cm.GroupFound);
            cm.Set("Count", 5);
            cm.Set("Name", "kerb");
            cm.Set("On", true);
            cm.Set("Scale", 2.5);
            cm.SaveGroup();
            try
            {
                ConfigurationManager back = Platform.GetConfigurationManager(group);
                int count = 0; string name = null; bool on = false; double scale = 0;
                Assert.True(back.GroupFound);
                Assert.True(back.Get("Count", ref count) && back.Get("Name", ref name) && back.Get("On", ref on) && back.Get("Scale", ref scale));
                Assert.Equal(5, count);
                Assert.Equal("kerb", name);
                Assert.True(on);
                Assert.Equal(2.5, scale);
            }
            finally
            {
                cm.DeleteAll();
            }
            Assert.False(Platform.GetConfigurationManager(group).GroupFound);
        }

        /// <summary>
        /// The product folder under My Documents and the log folder the parts write to.
        /// </summary>
        [Fact]
        public void PathsLieUnderTheProductFolder()
        {
            string app = Platform.MyDocumentsAppPath("MCD");
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "valronia"), app);
            Assert.Equal(app, Platform.Execute(Task.MyDocumentsAppPath));
            Assert.Equal(Path.Combine(app, "logs"), Platform.Execute(Task.GetLogDirectory));
            Assert.Equal("valronia.config.xml", Platform.Execute(Task.ConfigFileName, "valronia"));
            Assert.Equal("meltadex.config.xml", Platform.Execute(Task.ConfigFileName, "meltadex"));
        }

        /// <summary>
        /// Support files are copied into the file cache once: a file the cache holds is not
        /// written again.
        /// </summary>
        [Fact]
        public void FileCacheWritesAFileOnce()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            FileCacheBase cache = Platform.CreateFileCache(dir, "", "1.0");
            Assert.False(cache.IsFileAvailable("a.xml"));
            cache.SetFileFromStream(new MemoryStream(Encoding.ASCII.GetBytes("first")), "a.xml");
            cache.SetFileFromStream(new MemoryStream(Encoding.ASCII.GetBytes("second")), "a.xml");
            Assert.True(cache.IsFileAvailable("a.xml"));
            Assert.Equal("first", File.ReadAllText(Path.Combine(dir, "a.xml")));
            cache.Close();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A folder handed to explorer reaches the desktop's opener as one argument, blanks and
        /// quote marks included.
        /// </summary>
        [Fact]
        public void ExplorerFolderReachesTheOpenerWhole()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string folder = Path.Combine(dir, "my 'jobs' \"a\"");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(dir, "xdg-open"), "#!/bin/sh\nprintf '%s\\n' \"$#\" \"$@\" > \"$0.log\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(dir, "xdg-open")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            try
            {
                Platform.GetProcessManager("explorer.exe", folder, folder, true);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
            Assert.Equal(new[] { "1", folder }, File.ReadAllLines(Path.Combine(dir, "xdg-open.log")));
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Disposing a platform cursor leaves the shared standard cursor it showed whole.
        /// </summary>
        [Fact]
        public void DisposedCursorLeavesTheSharedCursorWhole()
        {
            Cursor cursor = Platform.GetCursor(CursorType.SizeNWSE);
            cursor.GetCursor();
            cursor.Dispose();
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(32, 32))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
                    System.Windows.Forms.Cursors.SizeNWSE.Draw(g, new System.Drawing.Rectangle(0, 0, 32, 32));
                Assert.Contains(System.Linq.Enumerable.Range(0, 1024), i => bitmap.GetPixel(i % 32, i / 32).A != 0);
            }
        }
    }
}
