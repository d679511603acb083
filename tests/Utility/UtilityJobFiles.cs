using System;
using System.IO;
using System.Linq;
using File_MCD;
using Microsoft.Win32;
using Xunit;

namespace Tests.Utility
{
    /// <summary>
    /// The jobs read the field-data settings from the registry; the tests that run them share
    /// this collection, which sets those settings to the defaults and puts the old ones back.
    /// </summary>
    [CollectionDefinition("Utility jobs")]
    public class UtilityJobsCollection : ICollectionFixture<FieldDataDefaults>
    {
    }

    public class FieldDataDefaults : IDisposable
    {
        private const string Key = @"Software\Bravaza\valronia.50\Settings\FieldData";
        private readonly string[] names = { "Code Suffix", "String Length", "Comment Delimiter", "Code Delimiter", "Point Delimiter" };
        private readonly object[] saved;
        private readonly bool existed;

        public FieldDataDefaults()
        {
            using (RegistryKey old = Registry.CurrentUser.OpenSubKey(Key))
            {
                existed = old != null;
            }

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key))
            {
                saved = names.Select(n => key.GetValue(n)).ToArray();
                object[] defaults = { "Prefix", 0, "/", "&", "|" };
                for (int i = 0; i < names.Length; i++)
                {
                    key.SetValue(names[i], defaults[i]);
                }
            }
        }

        /// <summary>
        /// Puts the old settings back; a key the tests made is removed again, since a key without
        /// these values stops the Sokkia SDR reader (it reads Comment Delimiter as a string).
        /// </summary>
        public void Dispose()
        {
            if (!existed)
            {
                Registry.CurrentUser.DeleteSubKey(Key, false);
                return;
            }

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key))
            {
                for (int i = 0; i < names.Length; i++)
                {
                    if (saved[i] == null)
                    {
                        key.DeleteValue(names[i], false);
                    }
                    else
                    {
                        key.SetValue(names[i], saved[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Input files written by hand into a new folder, and the .mcd jobs read back.
    /// </summary>
    internal static class UtilityJobFiles
    {
        internal static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static string Write(string dir, string name, params string[] lines)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        internal static MCD_Data ReadJob(string path)
        {
            MCD_Data job = new MCD_Data(path);
            job.ReadMCDFile();
            return job;
        }

        internal static MCfilept Point(MCD_Data job, uint ptno) => job.MCfileptlist.Cast<MCfilept>().Single(p => p.ptno == ptno);

        internal static MClayer Layer(MCD_Data job, string name) => job.MClayerlist.Cast<MClayer>().Single(l => l.name == name);

        internal static void AssertAt(MCfilept point, double east, double north, double height)
        {
            Assert.Equal(east, point.east, 3);
            Assert.Equal(north, point.north, 3);
            Assert.Equal(height, point.height, 3);
        }

        /// <summary>
        /// An AutoCAD 2000 ASCII DXF holding the given entity group lines.
        /// </summary>
        internal static string[] Dxf(params string[] entities) =>
            new[] { "0", "SECTION", "2", "HEADER", "9", "$ACADVER", "1", "AC1015", "0", "ENDSEC", "0", "SECTION", "2", "ENTITIES" }
                .Concat(entities.SelectMany(e => e.Split(' '))).Concat(new[] { "0", "ENDSEC", "0", "EOF" }).ToArray();

        internal static string Face(double[] a, double[] b, double[] c) =>
            $"0 3DFACE 8 TIN 10 {a[0]} 20 {a[1]} 30 {a[2]} 11 {b[0]} 21 {b[1]} 31 {b[2]} 12 {c[0]} 22 {c[1]} 32 {c[2]} 13 {c[0]} 23 {c[1]} 33 {c[2]}";
    }
}
