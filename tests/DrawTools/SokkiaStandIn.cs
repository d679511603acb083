using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// The Sokkia stand-in (stubs/Instrument/sokkia.py) on a pseudo-terminal, linked as COM5 in the
    /// folder the program runs from, where the program opens the port by the name picked in its list.
    /// </summary>
    internal sealed class SokkiaStandIn : IDisposable
    {
        private readonly BlockingCollection<string> said = new BlockingCollection<string>();
        private readonly Process standIn;
        private readonly string port = Path.Combine(Environment.CurrentDirectory, "COM5");

        public SokkiaStandIn()
        {
            standIn = Process.Start(new ProcessStartInfo("python3", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Instrument/sokkia.py"))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            new Thread(() =>
            {
                string line;
                while ((line = standIn.StandardOutput.ReadLine()) != null)
                    said.Add(line);
            }) { IsBackground = true }.Start();
            Process.Start("ln", "-sf " + Next() + " " + port).WaitForExit();
        }

        /// <summary>The stand-in's next line: what it received ("rx ..."), or null after 10 s.</summary>
        public string Next()
        {
            string line;
            return said.TryTake(out line, 10000) ? line : null;
        }

        /// <summary>Points the instrument: "horizontal zenith slope".</summary>
        public void Aim(string pointing)
        {
            standIn.StandardInput.WriteLine("aim " + pointing);
            standIn.StandardInput.Flush();
            Assert.Equal("ok", Next());
        }

        public void Dispose()
        {
            File.Delete(port);
            standIn.StandardInput.Close();
            if (!standIn.WaitForExit(5000))
                standIn.Kill();
        }
    }
}
