/*
 * Runs as a hidden tray form that finds the serial port a remote is plugged into, reads button
 * codes from it on background threads and turns each code into a synthetic key press through
 * Utilities. The constructor runs setup: it ends old processes, opens the log, configures the
 * shared _serialPort and starts the daemon, and only then starts SerialThread. SerialThread loops:
 * getTruePortName picks a port, probing every port in parallel with serialSetOnRecieve when there
 * is more than one, and then SerialRead runs on its own thread until the device is lost.
 * SerialRead reads three-byte packets at 57600 baud, or hands off to SerialReadCommando, which
 * reads single bytes at 2400 baud. The threads share static and instance state: _continue stops
 * every loop, truePortName empty means no port is chosen, and lastAction records the held key so
 * DoSerialKeyAction can release it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using System.Diagnostics;
using System.IO;

namespace RemoteCS
{
    /// <summary>
    /// The window starts minimized, is kept out of the taskbar and is re-minimized by its handlers,
    /// so the user works through the notify icon's context menu.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Passing this action to DoSerialKeyAction releases whatever key is held and presses
        /// nothing. It is sent whenever a read fails or a port is dropped, so no key stays stuck
        /// down.
        /// </summary>
        private const int KEY_UNDEFINED = 9;
        /// <summary>
        /// The number of open attempts at 57600 in SerialRead, 500 ms apart, before the reader
        /// gives up and clears _continue.
        /// </summary>
        private const int TRIES_TO_OPEN = 3;

        /// <summary>
        /// Used here to stagger probe thread starts by 0 to 31 ms.
        /// </summary>
        public Random rnd = new Random();
        /// <summary>
        /// The port count taken before each read. If the count differs after a timeout, a device
        /// was added or removed, so the reader closes and returns to run port detection again.
        /// </summary>
        private static int prevNumComs = -1;
        static bool port_giveup = false;

        /// <summary>
        /// Cleared by gtfo and by SerialRead after failed opens. Every loop here checks it, so
        /// clearing it ends SerialThread once the current reader or probe returns.
        /// </summary>
        private static bool _continue = true;
        /// <summary>
        /// The action whose key is currently down, or -1 when none is. SerialThread resets it
        /// before each port search.
        /// </summary>
        private static int lastAction = -1;
        /// <summary>
        /// Empty means no port is chosen yet. A probe thread writes it when its port yields data,
        /// which ends every probe loop, and readers set it back to empty when the device is lost.
        /// </summary>
        private string truePortName = "";

        /// <summary>
        /// Started in InitialSetup and killed in gtfo.
        /// </summary>
        private Process xbox = new Process();

        /// <summary>
        /// Order matters: InitialSetup creates _serialPort and the log, and SerialThread assigns
        /// _serialPort.PortName, so the thread must start after setup.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            InitialSetup();
            logtext("----------------- Start ----------------");
            // Kept in a field so gtfo can Join it on exit.
            serialThread = new Thread(SerialThread);
            serialThread.Start();
        }

        //Program will freeze up if the port is closed from a different thread, so lets close it from our own thread
        private void closePort(SerialPort port)
        {
            // Any exception from Close is logged and swallowed, so callers in catch blocks still
            // reach their return.
            try
            {
                if (port.IsOpen)
                {
                    port.Close();
                }
                
            }
            catch(Exception e)
            {
                logtext("There was a problem closing the port.");
            }
        }

        // SERIAL STUFF -------------------------------------------------
        private void SerialThread()
        {
            // Each pass resets the shared state and blocks in getTruePortName. With no ports
            // present that call returns an empty name after 200 ms, so this loop polls roughly
            // every 200 ms until a device appears.
            while (_continue)
            {
                truePortName = "";
                lastAction = -1;
                getTruePortName();
                if (_continue && !truePortName.Equals("")) //in case continue was reset while we were getting the port, don't open it
                {
                    _serialPort.PortName = truePortName;
                    logtext("Got RS232 device at " + _serialPort.PortName);
                    // The reader runs on its own thread and this one joins it, so only one reader
                    // uses _serialPort at a time. The catch covers failures of Start or Join and
                    // releases any held key.
                    Thread srt = new Thread(SerialRead);
                    try
                    {
                        srt.Start();
                        srt.Join();
                    }
                    catch(Exception e)
                    {
                        DoSerialKeyAction(KEY_UNDEFINED);
                    }
                    // A short pause before searching for a port again after a reader returns.
                    Thread.Sleep(300);
                }
            }
        }

        private void SerialReadCommando()
        {
            gamePlanMode = false; //Who's stupid idea was game plan mode?
            gamePlanOption.Checked = false;
            autoOption.Checked = true;

            // Unlike the 57600 reader, which gives up after 3 tries, this retries every 100 ms for
            // as long as the port won't open, until _continue is cleared.
            while (!_serialPort.IsOpen && _continue)
            {
                try
                {
                    // The port is reconfigured at 2400 baud before every open attempt. This also
                    // sets the 1000 ms ReadTimeout used by the read loop below.
                    SerialSetup(2400);
                    _serialPort.Open();
                }
                catch (Exception E)
                {
                    logtext("Tried to open " + truePortName + ", but it was denied.");
                    Thread.Sleep(100);
                }
            }
            // This line is also reached when _continue was cleared before any open succeeded. The
            // read loop is then skipped and closePort finds the port closed.
            logtext("Opened " + truePortName + " as a commando remote.");
            // Only the first byte is read from the device, so the other two stay 0 when passed to
            // GetAction. A first byte of 0xFF marks no data, and a byte of 0xFF actually read is
            // treated the same as a timeout.
            byte[] list = { 0xFF, 0x00, 0x00 };


            while (_continue)
            {
                list[0] = 0xFF; list[1] = 0x00; list[2] = 0x00;
                // The snapshot is taken before every read, so the read timeout also serves as the
                // polling interval for detecting hot-plugged ports.
                prevNumComs = (SerialPort.GetPortNames()).Length;
                try
                {
                    list[0] = (byte)_serialPort.ReadByte();
                }
                catch (TimeoutException e)
                {
                    list[0] = 0xFF; list[1] = 0x00; list[2] = 0x00;
                    if (!_serialPort.IsOpen)
                    {
                        showDisconnectMessage();
                        return;
                    }
                    // For example, 2 ports before the read and 3 after the timeout: the reader
                    // closes the port, releases the key, clears the name and returns so
                    // SerialThread runs detection again.
                    if (prevNumComs != (SerialPort.GetPortNames()).Length)
                    {
                        closePort(_serialPort);
                        DoSerialKeyAction(KEY_UNDEFINED);
                        Thread.Sleep(200);
                        truePortName = "";
                        return;
                    }

                }
                catch (Exception e) //Oh shit, it's no longer plugged in.
                {
                    // The key is released before the 1500 ms pause, so nothing is held down while
                    // the thread waits to close the port.
                    logtext(truePortName + " removed.");
                    showDisconnectMessage();
                    DoSerialKeyAction(KEY_UNDEFINED);
                    truePortName = "";
                    Thread.Sleep(1500);
                    closePort(_serialPort);
                    return;
                }
                if (list[0] != 0xFF)
                {
                    logtext("Got " + list[0] + " , " + list[1] + " , " + list[2]);
                    // DoSerialKeyAction releases the previous key first, so each byte holds its
                    // key down until the next byte arrives or a release is sent.
                    DoSerialKeyAction(Utilities.GetAction(list, gamePlanMode));
                    
                }
            }
            // Reached only after _continue is cleared.
            logtext("Closing " + truePortName + ".");
            closePort(_serialPort);
        }

        private void showPressButtonMessage()
        {
            //This happens if either Dravizo Remotes was started with a remote already plugged in, or if the remote was disconnected and promptly plugged back in.
            notifyIcon1.BalloonTipTitle = "Dravizo Remotes";
            notifyIcon1.BalloonTipText = "Please press a button on your remote.";

            notifyIcon1.Visible = true;
            notifyIcon1.ShowBalloonTip(7);
        }

        /// <summary>
        /// The balloon text reads truePortName, so this must be called after the port name is set.
        /// </summary>
        private void showConnectMessage()
        {
            notifyIcon1.BalloonTipTitle = "Dravizo Remotes";
            notifyIcon1.BalloonTipText = "Connected to a remote on " + truePortName + ".";

            notifyIcon1.Visible = true;
            notifyIcon1.ShowBalloonTip(7);
        }

        /// <summary>
        /// Shown for every lost connection and for failed opens, whatever the cause.
        /// </summary>
        private void showDisconnectMessage()
        {
            notifyIcon1.BalloonTipTitle = "Connection Error";
            notifyIcon1.BalloonTipText = "Please close Dravizo Remotes before unplugging your remote. Dravizo Remotes may have to be closed and re-opened before the remote will work again.";

            notifyIcon1.Visible = true;
            notifyIcon1.ShowBalloonTip(7);
        }

        private void SerialRead()
        {
            // Set by the probe thread that found a port whose second byte was 0. Clearing it here
            // means the next port found starts in the three-byte mode again.
            if (justGoCommando)
            {
                //this name is shameless. I'm sorry :(
                justGoCommando = false;
                SerialReadCommando();
                return;
            }

            int maxTries = TRIES_TO_OPEN;

            // If every attempt is denied, maxTries goes 3, 2, 1, 0 with 500 ms sleeps between
            // them, and then the branch below gives up.
            while (!_serialPort.IsOpen && (maxTries > 0))
            {
                try
                {
                    SerialSetup(57600);
                    _serialPort.Open();
                }
                catch (Exception E)
                {
                    logtext("Tried to open " + truePortName + ", but it was denied.");
                    Thread.Sleep(500);
                    maxTries--;
                }
            }
            // Zero only when all three attempts failed. If the third attempt succeeds, maxTries is
            // still 1 and reading proceeds.
            if (maxTries == 0)
            {
                showDisconnectMessage(); //Certainly not the actual reason we couldn't connect, but...
                logtext("Abandoning opening " + truePortName + ".");
                truePortName = "";
                Thread.Sleep(1200);
                // Clearing _continue here also ends SerialThread's loop, so no further port search
                // happens after this.
                _continue = false;
                return;
            }
            logtext("Opened " + truePortName + ".");
            showConnectMessage();

            // In this mode a first byte of 0 means no data.
            byte[] list = { 0x00, 0x00, 0x00 };

            while (_continue)
            {
                list[0] = 0x00; list[1] = 0x00; list[2] = 0x00;
                prevNumComs = (SerialPort.GetPortNames()).Length;
                try
                {
                    // The second byte decides the format. For example, bytes 5 then 0 (second byte
                    // 0, first not 36) switch to the single-byte reader, while 36 then 0 or any
                    // nonzero second byte go on to read a third byte.
                    list[0] = (byte)_serialPort.ReadByte();
                    list[1] = (byte)_serialPort.ReadByte();
                    if (list[1] == 0x00 && list[0] != 36)
                    {
                        // The port must be closed first, because SerialReadCommando only applies
                        // its 2400 baud settings and opens the port while it is closed.
                        closePort(_serialPort);
                        Thread.Sleep(100);
                        SerialReadCommando();
                        return;
                    } else {
                        list[2] = (byte)_serialPort.ReadByte();
                    }
                }
                catch (TimeoutException e)
                {
                    // A timeout in the middle of a packet discards the one or two bytes already
                    // read.
                    list[0] = 0x00; list[1] = 0x00; list[2] = 0x00;
                    if (!_serialPort.IsOpen)
                    {
                        //if this happens, we won't be reading anything; doesn't seem to work for Commando
                        showDisconnectMessage();
                        return;
                    }
                    if (prevNumComs != (SerialPort.GetPortNames()).Length)
                    {
                        closePort(_serialPort);
                        DoSerialKeyAction(KEY_UNDEFINED);
                        Thread.Sleep(200);
                        truePortName = "";
                        return;
                    }

                }
                catch (Exception e)
                {
                    showDisconnectMessage();

                    logtext(truePortName + " removed.");
                    DoSerialKeyAction(KEY_UNDEFINED);
                    truePortName = "";
                    Thread.Sleep(1500);
                    closePort(_serialPort);
                    return;
                }
                // Only packets with a nonzero first byte are mapped to an action.
                if (list[0] != 0x00)
                {
                    logtext("Got " + list[0] + " , " + list[1] + " , " + list[2]);
                    DoSerialKeyAction(Utilities.GetAction(list, gamePlanMode));
                }
            }
            logtext("Closing " + truePortName + ".");
            closePort(_serialPort);
        }

        /// <summary>
        /// Writes to the console and then to the log file, flushing after each message. Any error
        /// is ignored, including log being null when the file could not be created, and the console
        /// still gets the message.
        /// </summary>
        private void logtext(string message)
        {
            try
            {
                Console.WriteLine(">>>>>>>>>>>>> " + message);
                log.WriteLine(message);
                log.Flush();
            }
            catch (Exception e) 
            { 
                //Just debugging
            }
        }

        /// <summary>
        /// At most one key is held at a time. Example: action 3 presses its key; action 5 releases
        /// 3's key, presses 5's key and records 5; KEY_UNDEFINED then releases 5's key and sets
        /// lastAction to -1. lastAction is recorded even when ScanFromAction returned -1 and
        /// nothing was pressed.
        /// </summary>
        private void DoSerialKeyAction(int action)
        {
            // Computed for every action but used only in the else branch.
            int keycode = Utilities.ScanFromAction(action);
            
            if (action == KEY_UNDEFINED)
            {
                
                if (lastAction != -1)
                {
                    Utilities.send_key_up(Utilities.ScanFromAction(lastAction));
                    lastAction = -1;
                }
                
                return;
            }
            else
            {
                if (lastAction != -1)
                {
                    Utilities.send_key_up(Utilities.ScanFromAction(lastAction));
                    lastAction = -1;
                }

                if (keycode != -1)
                {
                    Utilities.send_key_down(keycode);
                }

                lastAction = action;

            }
        }

        /// <summary>
        /// One port present: it is used with no probing. No ports: the method returns with an empty
        /// name after the final sleep. Several ports: it runs rounds of parallel probes until a
        /// port is chosen or _continue is cleared.
        /// </summary>
        private void getTruePortName()
        {
            if ((SerialPort.GetPortNames()).Length == 1)
            {
                truePortName = (SerialPort.GetPortNames())[0];
                logtext("Only one port present, skipping heuristic and using " + truePortName + ".");
                return;
            }
            else if ((SerialPort.GetPortNames()).Length > 1)
            {
                showPressButtonMessage();
                logtext("Beginning port detection on ports:");
                foreach (string s in SerialPort.GetPortNames())
                {
                    logtext(" " + s);
                }
                // Closes the shared port so it does not hold a port the probes need to open.
                closePort(_serialPort);
                // Each round starts one probe thread per port and waits for all of them. The round
                // repeats if every probe ended without choosing a port, for example after a shared
                // give-up.
                while (truePortName.Equals("") && _continue)
                {
                    port_giveup = false;
                    List<EventWaitHandle> events = new List<EventWaitHandle>();

                    foreach (String portName in SerialPort.GetPortNames())
                    {
                        // Copied into a local so each thread's delegate captures its own port
                        // name.
                        string pn = portName;
                        EventWaitHandle threadFinish = new ManualResetEvent(false);
                        events.Add(threadFinish);
                        // Staggers the probe thread starts by up to 31 ms.
                        Thread.Sleep(rnd.Next(0, 32));
                        Thread trd = new Thread(delegate() { serialSetOnRecieve(pn); threadFinish.Set(); });
                        trd.Start();
                    }
                    WaitHandle.WaitAll(events.ToArray()); //Don't continue until all ports are finished reading
                    // The handles are closed only after WaitAll, once every probe has set its own.
                    events.ForEach(ev => ev.Close());
                }
            }
            Thread.Sleep(200); //anything weird that happens in the loop above shouldn't effect the port chosen
        }

        /// <summary>
        /// Probes one port with a private SerialPort set up like the 57600 reader. It tries up to
        /// 16 opens 300 ms apart, about 4.8 s, then reads until any probe sets truePortName. If no
        /// open succeeds, the reads throw and count toward tooManyTries.
        /// </summary>
        private void serialSetOnRecieve(string pn)
        {
            //This is really a placeholder port, but it's important to give it the right settings
            SerialPort pPort = new SerialPort();
            pPort.PortName = pn;
            pPort.BaudRate = 57600;
            pPort.Parity = Parity.None;
            pPort.DataBits = 8;
            pPort.StopBits = StopBits.One;
            pPort.Handshake = SetPortHandshake(pPort.Handshake);

            pPort.ReadBufferSize = 8;
            pPort.WriteBufferSize = 8;
            // Longer than the 1000 ms timeout the readers use.
            pPort.ReadTimeout = 1500;

            for (int i = 0; i < 16; i++)
            {
                try
                {
                    pPort.Open();
                }
                catch (Exception E)
                {
                    Thread.Sleep(300);
                    continue; //try again
                }
                break; //we got it, exit this loop
            }
            int tooManyTries = 0;
            while (truePortName.Equals("") && _continue)
            {

                try
                {
                    byte[] list = new byte[3] { 0x00, 0x00, 0x00 };
                    list[0] = (byte)pPort.ReadByte();
                    list[1] = (byte)pPort.ReadByte();
                    
                    // A second byte of 0 chooses the single-byte mode. justGoCommando makes
                    // SerialRead switch to 2400 baud right away.
                    if (list[1] == 0x00)
                    {
                        truePortName = pPort.PortName;
                        logtext("Found a Commando Pro remote at " + truePortName + ".");
                        justGoCommando = true;
                        break;
                    }
                    else
                    {
                        // Any three bytes received select this port. Only a first byte of 36 also
                        // triggers an action during detection.
                        list[2] = (byte)pPort.ReadByte();

                        // Once this is written, every probe's while condition fails on its next
                        // pass, this one included, so there is no break here.
                        truePortName = pPort.PortName;

                        if (list[0] == 36)
                        {
                            DoSerialKeyAction(Utilities.GetAction(list, gamePlanMode));
                            //For right now, the only trigger when we're choosing a port should be XOS's dravizo action.
                        }
                        
                        logtext("Received 3 bytes from " + truePortName + ", using this port.");
                    }
                }
                catch (IOException e)
                {
                    //not gonna use this port
                    break;
                }
                catch (UnauthorizedAccessException e)
                {
                    //not gonna use this port
                    break;
                }
                catch (Exception e)
                {
                    // All other failures, timeouts included, count toward tooManyTries. The IO and
                    // access errors caught above drop only this port at once and leave port_giveup
                    // unchanged.
                    tooManyTries++;
                }

                // port_giveup is static and shared by every probe thread, so one port passing 8
                // failures ends the loop in all probes on their next pass; getTruePortName clears it
                // before each round of probes. With 1500 ms timeouts, 9 failed reads take about 13.5 s.
                if (tooManyTries > 8)
                {
                    port_giveup = true;
                    break;
                }

                if (port_giveup)
                {
                    break;
                }
            }
            // The probe port must be closed so SerialRead can open the same port on _serialPort.
            closePort(pPort);
            Thread.Sleep(50); //Don't race the clean-up code
        }

        /// <summary>
        /// The two modes differ only in baud rate. ReadTimeout is 1000 ms here and 1500 ms in the
        /// probes.
        /// </summary>
        private void SerialSetup(int baudrate)
        {
            _serialPort.BaudRate = baudrate;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            // SetPortHandshake parses the value's own name back, so the handshake keeps its
            // current value.
            _serialPort.Handshake = SetPortHandshake(_serialPort.Handshake);

            _serialPort.ReadBufferSize = 8;
            _serialPort.WriteBufferSize = 8;
            _serialPort.ReadTimeout = 1000;
        }

        private void InitialSetup()
        {
            //kill the daemon
            try
            {
                // Ends running processes with two fixed names. The catch is outside both loops, so
                // the first denied Kill skips every remaining process.
                foreach (Process p in Process.GetProcessesByName("DravizoXboxDaemon"))
                {
                    p.Kill();
                }
                foreach (Process p in Process.GetProcessesByName("DravizoRemotes"))
                {
                    p.Kill();
                }
            }
            catch (Exception e)
            { //Access to the process is denied occasionally
                
            }


            //Start the log file
            try
            {
                // The log goes in a folder under roaming application data. StreamWriter(path)
                // overwrites the previous log on each start.
                string logPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Northwind Devices";
                try
                {
                    if (!Directory.Exists(logPath))
                    {
                        Directory.CreateDirectory(logPath);
                    }


                    logPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Northwind Devices\\DravizoRemoteLog.txt";
                    log = new StreamWriter(logPath);
                }
                catch (Exception e)
                {
                    //possibly access violation
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("No log, I suppose...");
            }


            //Setup class-level variables
            _serialPort = new SerialPort(); //The name isn't certain at this point, but include the rest. It's way simpler that way.
            // The port is configured at 57600 now, so only the name needs setting once a port is
            // chosen.
            SerialSetup(57600);


            // The daemon is started by name, with no shell and no window, and is killed in gtfo.
            xbox.StartInfo.FileName = "DravizoXboxDaemon";
            xbox.StartInfo.CreateNoWindow = true;
            xbox.StartInfo.UseShellExecute = false;
            //Start the xbox daemon program
            try
            {
                xbox.Start();
            }
            catch (Exception e)
            {
                logtext("Couldn't start Xbox daemon.");
            }
        }

        //Class-level things, for ease of input from threads
        private IContainer components;

        /// <summary>
        /// Parses the value's name back into Handshake, ignoring case, so it returns the same value
        /// it was given.
        /// </summary>
        private static Handshake SetPortHandshake(Handshake defaultPortHandshake)
        {
            return (Handshake)Enum.Parse(typeof(Handshake), defaultPortHandshake.ToString(), true);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gtfo();
        }

        /// <summary>
        /// Kills the daemon, clears _continue, closes the log and the form, then waits for
        /// SerialThread. logtext calls after log.Close fail silently.
        /// </summary>
        private void gtfo()
        {
            logtext("Exiting...");
            notifyIcon1.Visible = false;
            try
            { //Access to the process is denied occasionally
                xbox.Kill();
            }
            catch(Exception e)
            {
                logtext("Couldn't stop Xbox daemon.");
            }
            _continue = false;
            try
            { //Access to the path is denied, IOException although it does work sometimes
                log.Close();
            }
            catch (Exception e)
            {
            }
            // Mono's Close does nothing on a disabled form, and InitializeComponent disables it.
            Enabled = true;
            Close();

            // SerialThread ends only after its reader returns, so this wait lasts until a read in
            // progress times out or returns, up to its timeout.
            serialThread.Join();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.remoteTypeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autoOption = new System.Windows.Forms.ToolStripMenuItem();
            this.gamePlanOption = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.remoteTypeToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(139, 48);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // remoteTypeToolStripMenuItem
            // 
            this.remoteTypeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.autoOption,
            this.gamePlanOption});
            this.remoteTypeToolStripMenuItem.Name = "remoteTypeToolStripMenuItem";
            this.remoteTypeToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.remoteTypeToolStripMenuItem.Text = "Remote Type";
            // 
            // autoOption
            // 
            this.autoOption.Checked = true;
            this.autoOption.CheckState = System.Windows.Forms.CheckState.Checked;
            this.autoOption.Name = "autoOption";
            this.autoOption.Size = new System.Drawing.Size(154, 22);
            this.autoOption.Text = "Dravizo / DSV / XOS";
            this.autoOption.Click += new System.EventHandler(this.autoOption_Click);
            // 
            // gamePlanOption
            // 
            this.gamePlanOption.Name = "gamePlanOption";
            this.gamePlanOption.Size = new System.Drawing.Size(154, 22);
            this.gamePlanOption.Text = "GamePlan";
            this.gamePlanOption.Click += new System.EventHandler(this.gamePlanOption_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon1.BalloonTipText = "A remote has been detected at COM3.";
            this.notifyIcon1.BalloonTipTitle = "Remote Detection";
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "Dravizo Remote";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // Form1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(172, 28);
            this.Enabled = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Dravizo Remotes 2";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.Form1_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion


        /// <summary>
        /// Set by a probe thread and read and cleared by SerialRead on the reader thread.
        /// </summary>
        private bool justGoCommando = false;
        private bool gamePlanMode = false;
        private Thread serialThread;
        /// <summary>
        /// Shared by SerialRead and SerialReadCommando. Probes use their own SerialPort objects
        /// instead.
        /// </summary>
        private static SerialPort _serialPort;
        /// <summary>
        /// Stays null if the log file could not be created.
        /// </summary>
        private StreamWriter log;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem exitToolStripMenuItem;
        private NotifyIcon notifyIcon1;
        private ToolStripMenuItem remoteTypeToolStripMenuItem;
        private ToolStripMenuItem autoOption;
        private ToolStripMenuItem gamePlanOption;
        


        /// <summary>
        /// gamePlanMode is passed to GetAction by every reader. Entering the single-byte reader
        /// also resets these checkboxes to this option.
        /// </summary>
        private void autoOption_Click(object sender, EventArgs e)
        {
            gamePlanMode = false;
            gamePlanOption.Checked = false;
            autoOption.Checked = true;
        }

        private void gamePlanOption_Click(object sender, EventArgs e)
        {
            autoOption.Checked = false;
            gamePlanOption.Checked = true;
            gamePlanMode = true;
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {

        }

        private void Form1_MouseDoubleClick(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }


        /// <summary>
        /// The Load and double-click handlers all force the window back to minimized, so only the
        /// tray icon is ever seen.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        private void notifyIcon1_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        private void Form1_GotFocus(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }
    }
}
