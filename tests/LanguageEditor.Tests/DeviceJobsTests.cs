using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LanguageEditor;
using QNCommunication;
using Xunit;

namespace LanguageEditor.Tests
{
    /// <summary>
    /// Jobs L9-L13 against the gauge stand-in (stubs/gauge/start: two gauges on the dongle, one
    /// on the cable), and the protocol rules they rest on.
    /// </summary>
    public class DeviceJobsTests
    {
        private static readonly string Log = Environment.GetEnvironmentVariable("GAUGE_LOG");

        /// <summary>
        /// Device > Search, then picks gauge number pick from the Device menu.
        /// </summary>
        private static Gauge SearchAndPick(MainForm form, int pick)
        {
            // Search must come first: it fills the Device menu, and clicking an entry checks it
            // and makes that gauge the current one.
            form.searchMenuItem.PerformClick();
            form.gaugeMenuItem.DropDownItems[pick].PerformClick();
            // Each menu entry carries its Gauge object in Tag, so tests can talk to the chosen
            // gauge without going through the menus.
            return (Gauge)form.gaugeMenuItem.DropDownItems[pick].Tag;
        }

        private static void Control(string line)
        {
            using (FileStream fifo = new FileStream(Environment.GetEnvironmentVariable("GAUGE_CONTROL"), FileMode.Open, FileAccess.Write))
            {
                // The trailing newline ends the command; ASCII suffices for the plain command
                // words and serial numbers used here.
                byte[] bytes = Encoding.ASCII.GetBytes(line + "\n");
                fifo.Write(bytes, 0, bytes.Length);
            }
        }

        [Fact]
        public void L9_SearchListsEveryGaugeOnDongleAndCable()
        {
            // -nosave keeps the run from writing language files.
            Ui.Run(new[] { "-nosave" }, form =>
            {
                form.searchMenuItem.PerformClick();
                // Three entries: the two dongle gauges first, then the cable gauge, in the order
                // asserted below.
                Assert.Equal(3, form.gaugeMenuItem.DropDownItems.Count);
                // Entry text is the serial, model name, hardware and software version, separated
                // by tabs.
                Assert.Equal("103300\tDalraTec 4500\tHW:2\tSW:21", form.gaugeMenuItem.DropDownItems[0].Text);
                Assert.Equal("205107\tDalraTec 8500\tHW:3\tSW:14", form.gaugeMenuItem.DropDownItems[1].Text);
                Assert.Equal("207345\tDalraTec+\tHW:1\tSW:7", form.gaugeMenuItem.DropDownItems[2].Text);
                // Download stays disabled until a gauge has been picked.
                Assert.False(form.downloadMenuItem.Enabled);
                form.gaugeMenuItem.DropDownItems[1].PerformClick();
                Assert.True(((ToolStripMenuItem)form.gaugeMenuItem.DropDownItems[1]).Checked);
                Assert.True(form.downloadMenuItem.Enabled);
            });
        }

        [Fact]
        public void SearchLeavesNoPortOpen()
        {
            // A cable adapter with no gauge behind it: a pty pair of its own, nothing on the far side.
            string silent = Path.Combine(Path.GetDirectoryName(Log), "silent");
            // Mono keeps its registry as folders under MONO_REGISTRY_PATH, and adapters are listed
            // as keys below enum/ftdibus.
            string bus = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "LocalMachine/system/currentcontrolset/enum/ftdibus");
            // The key is made in its given case, while the device parameters holding PortName sit
            // under the lower-case name; both are removed in finally.
            string key = "VID_0403+PID_E690+SILENT";
            string parameters = Path.Combine(bus, key.ToLower(), "0000", "device parameters");
            // socat joins the pty link silent to silent-dev. The editor opens silent and nothing
            // ever answers on silent-dev, so the adapter looks connected but has no gauge.
            Process socat = Process.Start("socat", "pty,raw,echo=0,link=" + silent + " pty,raw,echo=0,link=" + silent + "-dev");
            Directory.CreateDirectory(Path.Combine(bus, key));
            Directory.CreateDirectory(parameters);
            // PortName points the adapter at the silent pty.
            File.WriteAllText(Path.Combine(parameters, "values.xml"), "<values>\n<value name=\"PortName\"\ntype=\"string\">" + silent + "</value>\n</values>\n");
            try
            {
                // Waits up to 5 seconds (50 × 100 ms) for socat to create the link before the
                // editor looks for ports.
                for (int i = 0; i < 50 && !File.Exists(silent); i++)
                    Thread.Sleep(100);
                Ui.Run(new[] { "-nosave" }, form =>
                {
                    form.searchMenuItem.PerformClick();
                    // The silent adapter adds no gauge, so the count stays at three, and every
                    // port the search touched must be closed again.
                    Assert.Equal(3, form.gaugeMenuItem.DropDownItems.Count);
                    Assert.All(QNCommPort.comportlist, p => Assert.False(p.Serport.IsOpen));

                    SearchGaugeForm dialog = null;
                    // The search dialog is modal, so PerformClick below does not return until it
                    // closes. This timer runs inside that dialog's message loop and clicks its
                    // Cancel button.
                    System.Windows.Forms.Timer cancel = new System.Windows.Forms.Timer();
                    cancel.Interval = 20;
                    cancel.Tick += (s, e) =>
                    {
                        // Remembers the first dialog found so that it can be checked after it
                        // closes.
                        dialog = dialog ?? Application.OpenForms.OfType<SearchGaugeForm>().FirstOrDefault();
                        if (dialog != null && !dialog.IsDisposed)
                            dialog.cancelButton.PerformClick();
                    };
                    cancel.Start();
                    form.searchMenuItem.PerformClick();
                    cancel.Stop();
                    // Cancelling must dispose the dialog and still close every port.
                    Assert.True(dialog.IsDisposed);
                    Assert.All(QNCommPort.comportlist, p => Assert.False(p.Serport.IsOpen));
                });
            }
            finally
            {
                socat.Kill();
                Directory.Delete(Path.Combine(bus, key));
                Directory.Delete(Path.Combine(bus, key.ToLower()), true);
            }
        }

        [Fact]
        public void SearchWithoutAdapterSaysSo()
        {
            string ftdibus = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "LocalMachine/system/currentcontrolset/enum/ftdibus");
            // Moving the ftdibus folder away makes the registry list no adapter at all; finally
            // moves it back even if an assertion fails.
            Directory.Move(ftdibus, ftdibus + ".away");
            try
            {
                Ui.Run(new[] { "-nosave" }, form =>
                {
                    form.searchMenuItem.PerformClick();
                    Assert.Equal(new[] { "No gauge found. Is an adapter connected?" }, Ui.Messages);
                    // With nothing found, the Device menu stays disabled.
                    Assert.False(form.gaugeMenuItem.Enabled);
                });
            }
            finally
            {
                Directory.Move(ftdibus + ".away", ftdibus);
            }
        }

        [Fact]
        public void L10_DownloadWritesTheLanguageAndVerifiesIt()
        {
            Ui.Run(new[] { "-nosave", Ui.ExampleFolder() }, form =>
            {
                // Makes Russian the edited language, so it is the language that gets downloaded.
                form.languageMenu.DropDownItems[1].PerformClick();
                Gauge gauge = SearchAndPick(form, 0);
                form.downloadMenuItem.PerformClick();
                Assert.Equal(new[] { "Language downloaded and verified." }, Ui.Messages);
                Language russian = Globals.LangList[1];
                // Slot 9 is expected to hold 27 after the download; 27 is also the first argument
                // passed to downloadCharset and downloadStrings in the next test.
                Assert.Equal(27u, gauge.readPointer(9));
                // Slot 6 points at the string table; getNextStringtablePointer gives the address
                // just past it, and verifyStrings returns that same address when every string
                // matches.
                uint strings = gauge.readPointer(6);
                uint end = gauge.getNextStringtablePointer(strings);
                Assert.Equal(end, gauge.verifyStrings(strings, russian.StatementList, new DownloadStatusForm()));
                // The last statement (13 characters) is written first, behind the 8-byte table.
                List<byte> record = gauge.SerPort.readFlash(gauge, strings + 8, 15);
                // The 15 bytes read are a leading 14, the 13 charset indices of the fourth Russian
                // statement, and a terminating zero.
                Assert.Equal(14, record[0]);
                Assert.Equal(russian.StatementList[3].Indices, record.GetRange(1, 13));
                Assert.Equal(0, record[14]);

                // Changes the first index byte (strings + 8 + 1) so that verification must fail;
                // verifyStrings then returns 0.
                List<byte> changed = new List<byte> { (byte)(record[1] + 1) };
                gauge.SerPort.writeFlash(gauge.Serial, strings + 9, changed);
                Assert.Equal(0u, gauge.verifyStrings(strings, russian.StatementList, new DownloadStatusForm()));

                Gauge silent = new Gauge(gauge.SerPort);
                silent.Serial = new SerialNumber(1, 2, 3);
                Assert.Equal(0u, silent.getNextStringtablePointer(strings));
                Assert.Equal(0, silent.getLanguage());
            });
        }

        [Fact]
        public void CancelInTheStatusFormStopsTheDownload()
        {
            Ui.Run(new[] { "-nosave", Ui.ExampleFolder() }, form =>
            {
                Gauge gauge = SearchAndPick(form, 1);
                // The charset must be generated before downloadCharset can send it.
                Globals.LangList[1].generateCharset();
                DownloadStatusForm dsf = new DownloadStatusForm();
                dsf.Show();
                // Cancel is pressed before either download starts; both downloads must then return
                // 0 and stop at once.
                dsf.cancelButton.PerformClick();
                Assert.Equal(0u, gauge.downloadCharset(27, Globals.LangList[1].charset, dsf));
                Assert.Equal(0u, gauge.downloadStrings(27, Globals.LangList[1].StatementList, dsf));
            });
        }

        [Fact]
        public void L11_DeviceSettingsReachTheGauge()
        {
            Ui.Run(new[] { "-nosave" }, form =>
            {
                Gauge gauge = SearchAndPick(form, 1);
                // The answers after the script go, in order, to the dialogs that ask for text. The
                // first, 4, sets the device language read back here.
                form.deviceLanguageMenuItem.PerformClick();
                Assert.Equal(4, gauge.getLanguage());
                form.contrastMenuItem.PerformClick();
                form.lockDisplayMenuItem.PerformClick();
                form.datarateMenuItem.PerformClick();
                Assert.Equal(1, gauge.getDatarate());
                form.filterMenuItem.PerformClick();
                Assert.Empty(Ui.Messages);

                // The cable gauge: changing its data rate also has to switch the host port's baud
                // rate, here to 19200.
                gauge = SearchAndPick(form, 2);
                form.datarateMenuItem.PerformClick();
                Assert.Equal(19200, gauge.SerPort.Serport.BaudRate);
            }, "4", "9", "1", "0x08");
            string log = File.ReadAllText(Log);
            Assert.Contains("dongle 205107 contrast 9", log);
            Assert.Contains("dongle 205107 lock 1", log);
            Assert.Contains("dongle adapter filter on", log);
        }

        [Fact]
        public void L12_OnlineRecordIsShownOrItsAbsenceReported()
        {
            Ui.Run(new[] { "-nosave" }, form =>
            {
                SearchAndPick(form, 0);
                form.onlineMenuItem.PerformClick();
                // With nothing sent by the gauge, the editor reports that no record came.
                Assert.Equal(new[] { "No online record received." }, Ui.Messages);

                new Thread(() => { Thread.Sleep(500); Control("online 103300"); }).Start();
                form.onlineMenuItem.PerformClick();
                Assert.Equal(2, Ui.Messages.Count);
                // The record is shown as hyphen-separated hex. Its 16 bytes are the start byte, n
                // = 8, three serial bytes, the command, eight data bytes and two sum bytes, so the
                // text is 16 × 3 − 1 = 47 characters long.
                Assert.StartsWith("AA-08-81-0D-2C-", Ui.Messages[1]);
                Assert.Equal(16 * 3 - 1, Ui.Messages[1].Length);
            });
            Assert.Contains("dongle 103300 online record acknowledged", File.ReadAllText(Log));
        }

        [Fact]
        public void L13_FlashIsReadToAFile()
        {
            string file = Path.Combine(Ui.ExampleFolder(), "flash.csv");
            Ui.Run(new[] { "-nosave" }, form =>
            {
                Gauge gauge = SearchAndPick(form, 2);
                List<byte> data = new List<byte>();
                for (int i = 0; i < 20; i++)
                    data.Add((byte)(0xA0 + i));
                // Writes 20 bytes, 0xA0 to 0xB3, so that the file shows known values.
                Assert.True(gauge.SerPort.writeFlash(gauge.Serial, 0x1000, data));
                form.flashMenuItem.PerformClick();
            }, "0x1000", "0x101F", file);
            string[] lines = File.ReadAllLines(file);
            // The file begins with four lines before the header row; each data row starts with a
            // six-digit address and ends with a semicolon.
            Assert.Equal("Addr.;0x00;0x01;0x02;0x03;0x04;0x05;0x06;0x07;0x08;0x09;0x0a;0x0b;0x0c;0x0d;0x0e;0x0f", lines[4]);
            Assert.Equal("0x001000;0xA0;0xA1;0xA2;0xA3;0xA4;0xA5;0xA6;0xA7;0xA8;0xA9;0xAA;0xAB;0xAC;0xAD;0xAE;0xAF;", lines[5]);
            // Past the 20 written bytes, unwritten flash reads as 0xFF.
            Assert.Equal("0x001010;0xB0;0xB1;0xB2;0xB3;0xFF;0xFF;0xFF;0xFF;0xFF;0xFF;0xFF;0xFF;0xFF;0xFF;0xFF;0xFF;", lines[6]);
        }

        [Fact]
        public void ReadFlashSpansBlocksAndPointerTableIsThreeByteSlots()
        {
            Ui.Run(new[] { "-nosave" }, form =>
            {
                Gauge gauge = SearchAndPick(form, 2);
                List<byte> data = new List<byte>();
                for (int i = 0; i < 40; i++)
                    data.Add((byte)i);
                Assert.True(gauge.SerPort.writeFlash(gauge.Serial, 0x2008, data));
                // Reads 50 bytes from 0x2000: eight unwritten 0xFF bytes, then the 40 bytes
                // written at 0x2008.
                List<byte> read = gauge.SerPort.readFlash(gauge, 0x2000, 50);
                Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, read.GetRange(0, 8));
                Assert.Equal(data, read.GetRange(8, 40));

                // A pointer's argument is the flash address of its slot. Each slot holds three
                // big-endian bytes, so slots lie at multiples of 3, such as 6, 9, 15 and 24.
                gauge.writePointer(15, 0x123456);
                // InitPointerTable must keep a pointer already written: slot 15 still reads
                // 0x123456 afterwards.
                gauge.InitPointerTable();
                Assert.Equal(0x123456u, gauge.readPointer(15));
                // An unwritten slot reads as 0.
                Assert.Equal(0u, gauge.readPointer(24));
                Assert.True(gauge.writePointer(24, 0xABCDEF));
                // Reading the raw bytes at address 24 shows the pointer stored high byte first.
                Assert.Equal(new List<byte> { 0xAB, 0xCD, 0xEF }, gauge.SerPort.readFlash(gauge, 24, 3));
            });
        }
    }
}
