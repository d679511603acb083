using System;
using System.Diagnostics;
using System.IO;
using Base;
using DrawTools;
using JaltaRa;
using JaltaRa.DataRecorder;
using Xunit;

namespace Tests.JaltaRa
{
    /// <summary>
    /// The data recorder's station set-up and observation with a Sokkia total station, through
    /// InstrumentManager and SerialPortManager on a real serial port: the stand-in
    /// stubs/Instrument/sokkia.py on the other end of a pseudo-terminal. The process must run with
    /// stubs/Instrument/ptymodem.so preloaded (LD_PRELOAD), or Mono cannot open the port.
    /// </summary>
    public class InstrumentSokkiaTests : IDisposable
    {
        private readonly Process standIn;

        public InstrumentSokkiaTests()
        {
            Platform.SetPlatform(new PlatformWin());
            // The tests run from tests/bin/Debug/net48/.
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Instrument/sokkia.py");
            standIn = Process.Start(new ProcessStartInfo("python3", script)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
        }

        public void Dispose()
        {
            standIn.StandardInput.Close();
            if (!standIn.WaitForExit(5000))
            {
                standIn.Kill();
            }
            standIn.Dispose();
        }

        /// <summary>
        /// The stand-in's next line: "ok" for a pointing, "rx ..." for a line the program sent.
        /// </summary>
        private string Next()
        {
            var line = standIn.StandardOutput.ReadLineAsync();
            Assert.True(line.Wait(10000), "no answer from the stand-in");
            return line.Result;
        }

        private void Aim(double direction, double zenith, double slope)
        {
            standIn.StandardInput.WriteLine(FormattableString.Invariant($"aim {direction} {zenith} {slope}"));
            standIn.StandardInput.Flush();
            Assert.Equal("ok", Next());
        }

        /// <summary>
        /// Backsight azimuth 45 read as circle 100: the swing turns that reading back into 45, and a
        /// reading 90 further right into 135.
        /// </summary>
        [Fact]
        public void SwingReducesCircleReadingsToAzimuths()
        {
            InstrumentSetup station = new InstrumentSetup();
            station.SetSwing(45, 100);
            Assert.Equal(45, station.SwingHA(100), 6);
            Assert.Equal(135, station.SwingHA(190), 6);
        }

        [Fact]
        public void StationSetUpThenObservationGiveTheInstrumentReadings()
        {
            string port = Next();
            // As the data recorder window builds it: its port settings, then the instrument key
            // (first digit 3: Sokkia).
            string portData = "port:" + port + "\tbaud:9600\tparity:None\tdatabits:8\tstopbits:1\tflowcontrol:None" +
                "\treceivewait:2\tinstrumentdisabled:False\tmanualclose:False\tinstrumentkey:300";
            InstrumentManager insMgr = new InstrumentManager(null, new CommonSettings.CurrentSettings(), -1, null);
            try
            {
                bool open = false;
                Assert.Equal("Port Open.\n", insMgr.OpenPort(null, ref open, portData));

                // Set up on the station, sighting the backsight (bearing 45 30 00).
                Aim(200, 90, 10);
                SerialDataCommand setup = insMgr.GetSerialDataCommand('\0');
                setup.brg = 45.5;
                setup.instrumentHeight = 1.5;
                Assert.Equal(1, insMgr.SendStationCommands(setup, "send", null));
                Assert.Equal("rx /Dc 45.3000", Next());

                // Turn 90 degrees right to a prism 25 m away, 1 30 above level.
                Aim(290, 88.5, 25);
                SerialDataCommand measure = insMgr.GetSerialDataCommand(setup.stationSetup);
                Observation obsn = new Observation();
                obsn.ha = insMgr.GetObservationLine(measure, ref obsn.va, ref obsn.sd, null);

                Assert.False(measure.Error);
                Assert.Equal(135.3, obsn.ha, 6);
                Assert.Equal(88.3, obsn.va, 6);
                Assert.Equal(25.0, obsn.sd, 6);
            }
            finally
            {
                insMgr.ClosePort("final");
                insMgr.Dispose();
            }
        }

        /// <summary>
        /// A Pentax other than the basic model (key 102) on the same line, which answers none of its
        /// handshake: the orientation command it builds has three-digit degrees, "HHD +ddd.mm.ss".
        /// </summary>
        [Fact]
        public void PentaxOrientationCommandHasThreeDigitDegrees()
        {
            string port = Next();
            string portData = "port:" + port + "\tbaud:9600\tparity:None\tdatabits:8\tstopbits:1\tflowcontrol:None" +
                "\treceivewait:2\tinstrumentdisabled:False\tmanualclose:False\tinstrumentkey:102";
            InstrumentManager insMgr = new InstrumentManager(null, new CommonSettings.CurrentSettings(), -1, null);
            try
            {
                bool open = false;
                Assert.Equal("Port Open.\n", insMgr.OpenPort(null, ref open, portData));
                SerialDataCommand setup = insMgr.GetSerialDataCommand('\0');
                insMgr.SendStationCommands(setup, "send", null);
                Assert.Equal("HHD +005.00.00\r\n", setup.command1);
            }
            finally
            {
                insMgr.ClosePort("final");
                insMgr.Dispose();
            }
        }
    }
}
