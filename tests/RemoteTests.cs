using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace RemoteCS.Tests
{
    /// <summary>
    /// Runs the built program as the README starts it (under Xvfb with the stand-ins, and trayer as
    /// the tray), with a pty pair from socat at /dev/ttyUSB0 as the remote, and reads what it
    /// prints. The tests of one class run one at a time, since each program probes every port.
    /// </summary>
    public class RemoteTests : IDisposable
    {
        private const string Port = "/dev/ttyUSB0";
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        private readonly string remote = Path.Combine(Path.GetTempPath(), "remote-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> output = new List<string>();
        private Process socat;
        private readonly Process program;

        public RemoteTests()
        {
            PlugIn();
            // trayer starts first, since the program puts its icon only in a tray that is there.
            program = Start("setsid", "xvfb-run -a sh -c \"echo display $DISPLAY $XAUTHORITY; trayer --edge top --align left & sleep 1; exec "
                + Path.Combine(Root, "stubs/run.sh") + "\"");
            program.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
            program.BeginOutputReadLine();
            program.BeginErrorReadLine();
        }

        public void Dispose()
        {
            // Mono first, so that xvfb-run cleans up after it; then the rest of the group (the daemon).
            Start("pkill", "-TERM -x -g " + program.Id + " mono").WaitForExit();
            program.WaitForExit(10000);
            Start("kill", "-TERM -- -" + program.Id).WaitForExit();
            Unplug();
        }

        private static Process Start(string file, string args)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            return Process.Start(info);
        }

        private void PlugIn()
        {
            socat = Start("socat", "pty,raw,echo=0,link=" + Port + " pty,raw,echo=0,link=" + remote);
            for (int i = 0; i < 50 && !(File.Exists(Port) && File.Exists(remote)); i++)
                Thread.Sleep(100);
        }

        private void Unplug()
        {
            Start("kill", "-TERM " + socat.Id).WaitForExit();
            socat.WaitForExit(5000);
        }

        private void Send(params byte[] bytes)
        {
            using (var pty = new FileStream(remote, FileMode.Open, FileAccess.Write))
                pty.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Index of the first line from <paramref name="from"/> on that holds the text.</summary>
        private int WaitFor(string text, int from = 0)
        {
            for (int waited = 0; waited < 30000; waited += 100)
            {
                lock (output)
                    for (int i = from; i < output.Count; i++)
                        if (output[i].Contains(text))
                            return i;
                Thread.Sleep(100);
            }
            lock (output)
                throw new Exception("No line with \"" + text + "\" after line " + from + ":\n" + string.Join("\n", output));
        }

        /// <summary>Right-clicks the tray icon, at the top left, and picks the menu's last item, Exit.</summary>
        private void ClickExit()
        {
            var info = new ProcessStartInfo("xdotool", "mousemove 12 12 click 3 sleep 1 key Up Return") { UseShellExecute = false };
            string[] display;
            lock (output)
                display = output[WaitFor("display ")].Split(' ');
            info.EnvironmentVariables["DISPLAY"] = display[1];
            info.EnvironmentVariables["XAUTHORITY"] = display[2];
            Process.Start(info).WaitForExit();
        }

        /// <summary>Waits until detection lists the remote's port, then until its probe has opened it.</summary>
        private int WaitForDetection(int from = 0)
        {
            int i = WaitFor(Port, from);
            Thread.Sleep(1000);
            return i;
        }

        [Fact]
        public void FramesGiveHeldKeysOneAtATime()
        {
            WaitForDetection();
            Send(0x21, 0x01, 0x05);
            int opened = WaitFor("Opened " + Port + ".");
            Send(0x22, 0x01, 0x05);
            int down = WaitFor("scan=0x4d down", opened);
            Send(0x23, 0x01, 0x05);
            int up = WaitFor("scan=0x4d up", down);
            WaitFor("scan=0x48 down", up);
        }

        [Fact]
        public void Code36DuringDetectionIsPressedThenReleasedByTheNextFrame()
        {
            WaitForDetection();
            Send(36, 0x01, 0x05);
            int down = WaitFor("scan=0x50 down");
            int opened = WaitFor("Opened " + Port + ".", down);
            Send(0x20, 0x01, 0x05);
            int up = WaitFor("scan=0x50 up", opened);
            WaitFor("scan=0x39 down", up);
        }

        [Fact]
        public void ZeroSecondByteSwitchesToTheCommandoReaderUntilUnplugged()
        {
            WaitForDetection();
            Send(0x23, 0x00);
            int opened = WaitFor("Opened " + Port + " as a commando remote.");
            Send(0x21);
            int down = WaitFor("scan=0x4b down", opened);
            Unplug();
            int up = WaitFor("scan=0x4b up", WaitFor(Port + " removed.", down));
            // Past the reader's 1.5 s pause, so that detection runs once without the remote.
            Thread.Sleep(2500);
            PlugIn();
            WaitFor("Got RS232 device at", up);
        }

        [Fact]
        public void ExitEndsTheProgramWhileTheCommandoReaderCannotOpenItsPort()
        {
            WaitForDetection();
            Send(0x23, 0x00);
            WaitFor("Found a Commando Pro remote at " + Port + ".");
            Unplug();
            WaitFor("Tried to open " + Port + ", but it was denied.");
            ClickExit();
            WaitFor("Exiting...");
            Assert.True(program.WaitForExit(10000), "still running after Exit");
        }

        [Fact]
        public void UnpluggedRemoteReleasesTheKeyAndIsDetectedAgain()
        {
            WaitForDetection();
            Send(0x22, 0x01, 0x05);
            int opened = WaitFor("Opened " + Port + ".");
            Send(0x21, 0x01, 0x05);
            int down = WaitFor("scan=0x4b down", opened);
            Unplug();
            int removed = WaitFor(Port + " removed.", down);
            int up = WaitFor("scan=0x4b up", removed);
            PlugIn();
            int detected = WaitForDetection(up + 1);
            Send(0x22, 0x01, 0x05);
            WaitFor("Opened " + Port + ".", detected);
        }
    }
}
