/*
 * Checks the rules the printer monitor rests on: startup and spooler checks, how SNMP status,
 * description and supply readings become status codes, and how the worker picks a row's text. It
 * also covers the registration file's add, update and delete, settings parsing, log rotation,
 * driver listing and input checks in the settings dialogs. Most facts set up a user through Host,
 * drive forms inside Ui.Run and read warnings back from Shown. Facts that move files, set
 * CUPS_SERVER, add printers or change Host.Printer values undo that in finally blocks, so later
 * facts start from the same state.
 */
namespace DLPSTM.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Expected messages are taken from these settings arrays by index rather than written as
        /// literals, so the asserts follow whatever the UI data holds.
        /// </summary>
        private static readonly XmlSetting S = Host.Settings;

        /// <summary>
        /// Opens a session to the local host with a 1000 timeout; facts pass the community "nobody"
        /// to make the reads fail, and expect 31 in that case.
        /// </summary>
        private static OLEPRNLib.SNMP Agent(string community = "public")
        {
            var snmp = new OLEPRNLib.SNMPClass();
            snmp.Open("127.0.0.1", community, 0, 1000);
            return snmp;
        }

        [Fact]
        public void StartStopsWithAWarningWhenUIDataAnInstallFileOrTheSpoolerIsMissing()
        {
            string ui = Path.Combine(Host.ProgramDir, "ja", "UIData.xml"), image = Path.Combine(Host.ProgramDir, "img", "blank.png");
            Host.User();
            // Startup must show exactly one message, starting with the missing-file text; the
            // finally puts the file back even when the assert fails, so later facts can still load
            // settings.
            File.Move(ui, ui + ".away");
            try
            {
                Assert.StartsWith("UIData.xmlがありません。", Ui.Run(u => JobTests.RunMain()).Shown.Single());
            }
            finally
            {
                File.Move(ui + ".away", ui);
            }
            File.Move(image, image + ".away");
            try
            {
                // The expected text is ErrMessage[1], a newline and the full path built from
                // InstallFile[4]; the assert holds only if that entry names the image moved aside.
                Assert.Equal(S.ErrMessage[1] + "\n" + Path.Combine(Host.ProgramDir, S.InstallFile[4]), Ui.Run(u => JobTests.RunMain()).Shown.Single());
            }
            finally
            {
                File.Move(image + ".away", image);
            }
            // A CUPS_SERVER pointing at a socket that does not exist makes CheckSpooler return
            // false, and startup then shows ErrMessage[15] alone.
            Environment.SetEnvironmentVariable("CUPS_SERVER", "/nonexistent/cups.sock");
            try
            {
                Assert.False(new ControlWinDrv().CheckSpooler());
                Assert.Equal(new[] { S.ErrMessage[15] }, Ui.Run(u => JobTests.RunMain()).Shown);
            }
            finally
            {
                Environment.SetEnvironmentVariable("CUPS_SERVER", null);
            }
            // Once the variable is cleared the check passes again, which shows the failure came
            // from the variable alone.
            Assert.True(new ControlWinDrv().CheckSpooler());
        }

        [Fact]
        public void AStoppedSpoolerEndsMonitoringWithAWarning()
        {
            // Host.Registered reports this entry as "DLP1/public/10".
            Host.User(Host.Entry("DLP1"));
            Ui ui = Ui.Run(u =>
            {
                MainPopup p = u.Popup();
                // The spooler is made unreachable only after the popup is up, so the warning must
                // come from monitoring rather than from the startup check.
                Environment.SetEnvironmentVariable("CUPS_SERVER", "/nonexistent/cups.sock");
                try
                {
                    Ui.Until(() => u.Shown.Count > 0);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("CUPS_SERVER", null);
                }
            });
            Assert.Equal(new[] { S.ErrMessage[15] }, ui.Shown);

            // The settings dialog warns and stops loading, and the registered printer stays.
            Environment.SetEnvironmentVariable("CUPS_SERVER", "/nonexistent/cups.sock");
            try
            {
                // Application.Exit disposes the dialog in its Load; Mono's ShowDialog then throws on it.
                ui = Ui.Run(u => Assert.IsType<ObjectDisposedException>(Record.Exception(() => new SettingStatus().ShowDialog(u.Owner()))));
            }
            finally
            {
                Environment.SetEnvironmentVariable("CUPS_SERVER", null);
            }
            Assert.Equal(new[] { S.ErrMessage[15] }, ui.Shown);
            // The failed load left the registration file untouched.
            Assert.Equal(new[] { "DLP1/public/10" }, Host.Registered());
        }

        [Fact]
        public void PrinterStatusFollowsSystemStatusAndDescription()
        {
            Host.User(Host.Entry("DLP1"));
            // Each case is system status, description and expected code: 0, 8, 9 and 10 with READY
            // give 0 to 3. 16 gives 4 only with Message(4) as description, else 5, and 32 likewise
            // gives 6 or 7. 64 gives 12 when the text holds e0012 and -1 when no code is found, 99
            // gives 30 unless the text is Message(29), and with status 0 the texts Message(29) and
            // Message(30) give 29 and 30.
            var cases = new[]
            {
                Tuple.Create("0", "READY", 0), Tuple.Create("8", "READY", 1), Tuple.Create("9", "READY", 2), Tuple.Create("10", "READY", 3),
                Tuple.Create("16", Host.Message(4), 4), Tuple.Create("16", "READY", 5), Tuple.Create("32", Host.Message(6), 6),
                Tuple.Create("32", "READY", 7), Tuple.Create("64", "xxxxxxxxe0012 own text", 12), Tuple.Create("64", "no such code", -1),
 Tuple.Create("99", "READY", 30), Tuple.Create("99", Host.Message(29), 29),
                Tuple.Create("0", Host.Message(29), 29), Tuple.Create("0", Host.Message(30), 30),
            };
            try
            {
                Ui.Run(u =>
                {
                    MainPopup p = u.Popup();
                    foreach (var c in cases)
                    {
                        Host.Printer(2, 'i', c.Item1);
                        Host.Printer(3, 's', c.Item2);
                        // Comparing whole tuples makes a failure name the case that broke.
                        Assert.Equal(c, Tuple.Create(c.Item1, c.Item2, (int)Ui.Call(p, "GetSNMPPrinterStatus", Agent(), 0)));
                    }
                    // None of the later cases replaced statusmsg, so it still holds the e0012
                    // description.
                    Assert.Equal("xxxxxxxxe0012 own text", p.prinfo[0].statusinfo.statusmsg);
                    Assert.Equal(31, Ui.Call(p, "GetSNMPPrinterStatus", Agent("nobody"), 0));
                });
            }
            finally
            {
                Host.PrinterReset();
            }
        }

        [Fact]
        public void SupplyStatusIsNearLifeOrLifeEndWhichWinsAndUnreadableIs31()
        {
            Host.User(Host.Entry("DLP1"));
            try
            {
                Ui.Run(u =>
                {
                    MainPopup p = u.Popup();
                    // Nothing set yet gives -1.
                    Assert.Equal(-1, Ui.Call(p, "GetSNMPSupplyStatus", Agent(), 0));
                    Host.Printer(4, 'i', "2", 3);
                    // One supply value of 2 gives 33 (near life).
                    Assert.Equal(33, Ui.Call(p, "GetSNMPSupplyStatus", Agent(), 0));
                    Host.Printer(4, 'i', "3", 9);
                    Host.Printer(5, 'i', "4", 9);
                    // Values 3 and 4 on two supplies give 34: life end wins over near life.
                    Assert.Equal(34, Ui.Call(p, "GetSNMPSupplyStatus", Agent(), 0));
                    // The separator's name, life 3 and value 4 are recorded on the popup's first
                    // entry.
                    Assert.Equal("セパレーター/3/4", p.prinfo[0].statusinfo.separator.name + "/" + p.prinfo[0].statusinfo.separator.life + "/" + p.prinfo[0].statusinfo.separator.value);
                    Assert.Equal(31, Ui.Call(p, "GetSNMPSupplyStatus", Agent("nobody"), 0));
                });
            }
            finally
            {
                Host.PrinterReset();
            }
        }

        [Fact]
        public void TheWorkersPassPutsSupplyOverRunningButNotOverAnAlertAndChecksTheTarget()
        {
            // A polling interval of 1 lets the worker rerun quickly enough for each wait below.
            Host.User(Host.Entry("DLP1", polling: "1"));
            // Each case pairs a setup with the row text it should produce. A supply value alone
            // shows [9]. Slot 1 at 4 shows [1] alone but [10] with a supply set. Status 8 beside a
            // supply shows [2], not [9], and an object identifier in slot 0 shows [8].
            var cases = new Tuple<Action, string>[]
            {
                Tuple.Create((Action)(() => Host.Printer(4, 'i', "3", 1)), S.PopupStatusInfo[9]),
                Tuple.Create((Action)(() =>
                {
                    Host.Printer(1, 'i', "4");
                    Host.Printer(4, 'i', "2", 2);
                }), S.PopupStatusInfo[10]),
                Tuple.Create((Action)(() => Host.Printer(1, 'i', "4")), S.PopupStatusInfo[1]),
                Tuple.Create((Action)(() =>
                {
                    Host.Printer(4, 'i', "3", 1);
                    Host.Printer(2, 'i', "8");
                }), S.PopupStatusInfo[2]),
                Tuple.Create((Action)(() => Host.Printer(0, 'o', "1.3.6.1.4.1.32473.9.9")), S.PopupStatusInfo[8]),
            };
            try
            {
                Ui.Run(u =>
                {
                    MainPopup p = u.Popup();
                    JobTests.OpenWindow(p);
                    ListViewItem row = JobTests.Rows(p).Items[0];
                    foreach (var c in cases)
                    {
                        Host.PrinterReset();
                        // Resetting and waiting for [0] first keeps text left over from the
                        // previous case from satisfying the next wait.
                        Ui.Until(() => row.SubItems[2].Text == S.PopupStatusInfo[0]);
                        c.Item1();
                        Ui.Until(() => row.SubItems[2].Text == c.Item2, 15);
                    }
                });
            }
            finally
            {
                Host.PrinterReset();
            }
        }

        [Fact]
        public void RegistrationFileAddsUpdatesByOldNameAndDeletesKeepingOneEntry()
        {
            Host.User(Host.Entry("DLP1"));
            var x = new XmlRegistDataControl();
            // Renaming the first entry and adding it yields a second entry beside DLP1.
            MainPopup.PrinterStatusInformation info = x.getRegistData()[0];
            info.drvinfo.DriverName = "DLP2";
            Assert.True(x.addRegistData(info));
            info.communityname = "abc";
            info.drvinfo.DriverName = "DLP3";
            // The entry is found by its old name DLP2; both its name and its community change.
            Assert.True(x.updateRegistData("DLP2", info));
            Assert.Equal(new[] { "DLP1/public/10", "DLP3/abc/10" }, Host.Registered());
            Assert.True(x.deleteRegistData("DLP3"));
            Assert.True(x.deleteRegistData("DLP1"));
            // Deleting the last entry leaves a placeholder entry rather than an empty file, and a
            // second delete of DLP1 finds nothing and returns false.
            Assert.Equal(new[] { "---NoData---/public/10" }, Host.Registered());
            Assert.False(x.deleteRegistData("DLP1"));
        }

        [Fact]
        public void RegistrationFileRefusesAnAmbiguousUpdateAndReadsNothingFromAMissingOrBrokenFile()
        {
            Host.User(Host.Entry("DLP1"), Host.Entry("DLP1", community: "other"));
            var x = new XmlRegistDataControl();
            // Two entries share the name DLP1, so the update is refused and both stay as they
            // were.
            Assert.False(x.updateRegistData("DLP1", x.getRegistData()[0]));
            Assert.Equal(new[] { "DLP1/public/10", "DLP1/other/10" }, Host.Registered());
            // A truncated file and a missing file both read as null, not as an empty list.
            File.WriteAllText(Host.RegistFile, "<RegistData><PrinterStatusInformation><Name>DLP1</Name>");
            Assert.Null(x.getRegistData());
            File.Delete(Host.RegistFile);
            Assert.Null(x.getRegistData());
        }

        [Fact]
        public void SettingsReadSectionsInIndexOrderTheLastOfARepeatAndNoneWhenMissing()
        {
            Host.WithUIData(
                xml =>
                {
                    // Title2 precedes Title1 in the text, yet the result is a then b, without c,
                    // so sections are read by index, not in document order.
                    xml = Regex.Replace(xml, "<Title>.*?</Title>", "<Title><Title0>a</Title0><Title2>c</Title2><Title1>b</Title1></Title>", RegexOptions.Singleline);
                    // An earlier MenuUI section holding "old" is inserted; the result still equals
                    // the shared settings, so the last of the repeated sections wins.
                    xml = xml.Replace("<MenuUI>", "<MenuUI><MenuUI0>old</MenuUI0></MenuUI><MenuUI>");
                    // With InfoMessage removed the array is empty, not null.
                    return Regex.Replace(xml, "<InfoMessage>.*?</InfoMessage>", "", RegexOptions.Singleline);
                },
                () =>
                {
                    var s = new XmlSetting();
                    Assert.Equal(new[] { "a", "b" }, s.Title);
                    Assert.Equal(S.MenuUI, s.MenuUI);
                    Assert.Empty(s.InfoMessage);
                });
        }

        [Fact]
        public void LogFilesTakeTurnsAtTheCapRewritingTheOlderAndStayEmptyWhenLoggingIsOff()
        {
            string dir = Host.User();
            Directory.CreateDirectory(dir);
            // The second log's name comes from Log[3] without its leading backslash; the cap is
            // the length in Log[1].
            string first = JobTests.LogFile(dir), second = Path.Combine(dir, S.Log[3].TrimStart('\\'));
            string full = new string('x', int.Parse(S.Log[1]));
            // Below the cap the log is appended to, so the earlier content stays at the front.
            File.WriteAllText(first, "x\n");
            new LogControl().OutputDebugLog("one");
            Assert.StartsWith("x\n", File.ReadAllText(first));
            Assert.EndsWith(":one\n", File.ReadAllText(first));
            // A first file at the cap sends the next line to the second file.
            File.WriteAllText(first, full);
            new LogControl().OutputDebugLog("two");
            Assert.EndsWith(":two\n", File.ReadAllText(second));
            File.WriteAllText(second, full);
            // With both files full, the first is made older, so it is rewritten holding only the
            // new line while the second keeps its content.
            File.SetLastWriteTime(first, DateTime.Now.AddMinutes(-1));
            new LogControl().OutputDebugLog("three");
            Assert.EndsWith(":three\n", File.ReadAllText(first));
            Assert.True(new FileInfo(first).Length < 100);
            Assert.Equal(full, File.ReadAllText(second));

            dir = Host.User();
            Directory.CreateDirectory(dir);
            // With Log0 set to false the log file is either absent or empty.
            Host.WithUIData(xml => xml.Replace("<Log0>true</Log0>", "<Log0>false</Log0>"), () => new LogControl().OutputDebugLog("off"));
            Assert.False(File.Exists(JobTests.LogFile(dir)) && new FileInfo(JobTests.LogFile(dir)).Length > 0);
        }

        [Fact]
        public void OnlyTheMonitoredDriversPrintersOnAKnownPortAreListedAndRegisteredOnesHidden()
        {
            // OTHER uses a different model, and DLPLPD uses DLP1's PPD but on an lpd port; neither
            // may appear in the list.
            Host.Sh("lpadmin -p OTHER -E -v socket://127.0.0.1:9103 -m raw; lpadmin -p DLPLPD -E -v lpd://127.0.0.1/q -P /etc/cups/ppd/DLP1.ppd");
            try
            {
                var cwd = new ControlWinDrv();
                string[] names = cwd.GetPrinterName();
                // Names come back in ordinal order.
                Assert.Equal(names.OrderBy(n => n, StringComparer.Ordinal), names);
                ControlWinDrv.DriverInfomation[] list = cwd.GetDriverList(names, S.WinDrvInfo[2], S.WinDrvInfo[0], S.WinDrvInfo[1].Length);
                // Only DLP1 is listed, with port type 1 and address 127.0.0.1.
                Assert.Equal("DLP1 " + Host.Port + " 1 127.0.0.1", string.Join(",", list.Select(d => d.DriverName + " " + d.PortName + " " + d.porttype + " " + d.IPaddress)));
                // An unknown driver gives null rather than an empty array.
                Assert.Null(cwd.GetDriverList(names, "No Such Driver", S.WinDrvInfo[0], S.WinDrvInfo[1].Length));
                Assert.False(cwd.FindDriver("OTHER", S.WinDrvInfo[2], S.WinDrvInfo[0], S.WinDrvInfo[1].Length));

                Host.User(Host.Entry("DLP1"));
                // Once DLP1 is registered, -1 gives null while 0 still returns DLP1.
                Assert.Null(cwd.GetNoRegiDriverList(list, -1));
                Assert.Equal("DLP1", cwd.GetNoRegiDriverList(list, 0).Single().DriverName);
            }
            finally
            {
                Host.Sh("lpadmin -x OTHER; lpadmin -x DLPLPD");
            }
        }

        [Fact]
        public void SettingsRefuseWhatNeedsASelectionAPrinterLeftOrACommunityName()
        {
            Host.User(Host.Entry("DLP1"));
            // Change and delete with nothing selected show InfoMessage[0] and [1]. Add, with DLP1
            // already registered, shows ErrMessage[8]. Changing the selected row with an empty
            // community shows ErrMessage[3].
            Ui ui = JobTests.Settings(
                s =>
                {
                    Ui.Click(s, "change_button2");
                    Ui.Click(s, "delete_button3");
                    Ui.Click(s, "add_button1");
                    JobTests.Rows(s, "settingstatus_listView1").Items[0].Selected = true;
                    Ui.Click(s, "change_button2");
                },
                r =>
                {
                    Ui.Get<TextBox>(r, "community_textBox1").Text = "";
                    Ui.Click(r, "setting_button1");
                    r.Close();
                });
            Assert.Equal(new[] { S.InfoMessage[0], S.InfoMessage[1], S.ErrMessage[8], S.ErrMessage[3] }, ui.Shown);
            // None of the refused actions altered the registration.
            Assert.Equal(new[] { "DLP1/public/10" }, Host.Registered());
        }

        [Fact]
        public void CommunityNameTakesOnlyLettersDigitsSpaceUnderscoreAndBackspace()
        {
            var r = new RegistSetting();
            // Handled is true, meaning the key is rejected, only for '-', '.', '@' and 'あ';
            // letters, digits, space, underscore and backspace pass.
            foreach (char c in "aZ09 _\b-.@あ")
            {
                var e = new KeyPressEventArgs(c);
                Ui.Call(r, "Community_textBox1_KeyPress", r, e);
                Assert.Equal("-.@あ".IndexOf(c) >= 0, e.Handled);
            }
            r.Dispose();
        }

        [Fact]
        public void TheDetailListsThePartsAtTheLifeOfItsStatus()
        {
            Ui.Run(u =>
            {
                MainPopup p = u.Owner();
                // The entry is built by hand, so no SNMP read is involved.
                var info = new MainPopup.PrinterStatusInformation();
                info.drvinfo.DriverName = "DLP1";
                info.statusinfo.ststatus = "34";
                info.statusinfo.ribbon = new MainPopup.SupplyInformation { name = "リボン", life = "3", value = "0" };
                info.statusinfo.platen = new MainPopup.SupplyInformation { name = "プラテン", life = "2", value = "5" };
                p.prinfo = new[] { info };
                var d = new DetailStatus();
                d.Show(p);
                // Each expected line is InfoMessage[11] with %NAME% and %VALUE% filled in.
                string ribbon = S.InfoMessage[11].Replace("%NAME%", "リボン").Replace("%VALUE%", "0");
                string platen = S.InfoMessage[11].Replace("%NAME%", "プラテン").Replace("%VALUE%", "5");
                Assert.Contains(ribbon, Ui.Get<RichTextBox>(d, "detailstatus_richTextBox1").Text);
                // Status 34 lists the ribbon (life 3) but not the platen, and 33 lists the platen
                // (life 2) but not the ribbon, matching supply values 3 and 2 in the supply fact.
                string life = (string)Ui.Call(d, "GetLifeMsg", 34), near = (string)Ui.Call(d, "GetLifeMsg", 33);
                Assert.True(life.Contains(ribbon) && !life.Contains(platen), life);
                Assert.True(near.Contains(platen) && !near.Contains(ribbon), near);
            });
        }
    }
}
