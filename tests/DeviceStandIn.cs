using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the Chromecast stand-in (stubs/chromecast.py) on a loopback address of the test's own
    /// and collects the lines it prints, one for each request it is given.
    /// </summary>
    sealed class DeviceStandIn : IDisposable
    {
        private readonly Process m_Process;
        private readonly List<string> m_Lines = new List<string>();

        public DeviceStandIn(string theAddress)
        {
            var Folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(Folder, "stubs")))
            {
                Folder = Path.GetDirectoryName(Folder);
            }
            m_Process = Process.Start(new ProcessStartInfo("python3", "-u \"" + Path.Combine(Folder, "stubs", "chromecast.py") + "\" " + theAddress)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            m_Process.OutputDataReceived += (sender, e) =>
            {
                lock (m_Lines)
                {
                    m_Lines.Add(e.Data);
                    Monitor.PulseAll(m_Lines);
                }
            };
            m_Process.BeginOutputReadLine();
            Expect("Chromecast stand-in listening on " + theAddress + ":8009");
        }

        /// <summary>
        /// Waits up to ten seconds for the stand-in to print theLine, and takes it.
        /// </summary>
        public void Expect(string theLine)
        {
            var Until = DateTime.Now.AddSeconds(10);
            lock (m_Lines)
            {
                while (!m_Lines.Remove(theLine))
                {
                    Assert.True(Until > DateTime.Now && Monitor.Wait(m_Lines, Until - DateTime.Now), "The stand-in printed no " + theLine + " but " + string.Join(" | ", m_Lines));
                }
            }
        }

        public void Dispose()
        {
            m_Process.Kill();
        }
    }
}
