namespace DLPSTM.Tests
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>One test for each job of the program, started as the program starts it.</summary>
    public class JobTests
    {
        /// <summary>
        /// Message texts, file names and OIDs are looked up here by index rather than written out
        /// in the tests.
        /// </summary>
        internal static readonly XmlSetting S = Host.Settings;

        /// <summary>Program.Main, as the runtime calls it; the single-instance mutex is let go after.</summary>
        internal static void RunMain()
        {
            Type program = typeof(MainPopup).Assembly.GetType("DLPSTM.Program");
            try
            {
                // Main is found with NonPublic only, so it must stay non-public; Ui.Call rethrows
                // what Main throws with its own stack trace.
                Ui.Call(null, program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static));
            }
            finally
            {
                // Main ran on this same thread, so this thread owns the mutex if Main took it, and
                // releasing it lets the next test's Main take it. ReleaseMutex throws
                // ApplicationException when this thread does not own the mutex; that case is
                // ignored.
                var mutex = (Mutex)program.GetField("mutex", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                try
                {
                    mutex?.ReleaseMutex();
                }
                catch (ApplicationException)
                {
                }
            }
        }

        internal static string LogFile(string dir)
        {
            // Leading backslashes are dropped because on Linux a backslash is no separator: kept,
            // it would become part of the file name instead of putting the log directly in dir.
            return Path.Combine(dir, S.Log[2].TrimStart('\\'));
        }

        internal static ListView Rows(Form f, string name = "main_listView1")
        {
            return Ui.Get<ListView>(f, name);
        }

        /// <summary>Whether X shows the window: Mono answers Visible and WindowState from its own state.</summary>
        internal static bool OnScreen(Form f)
        {
            // xwininfo reports a mapped, visible window as IsViewable. Host.Sh returns stderr too,
            // so a failed call also gives false.
            return Host.Sh("xwininfo -id " + f.Handle).Contains("IsViewable");
        }

        /// <summary>Whether the screen shows the list's column headers: their strip is not the list's white.</summary>
        internal static bool HeaderShown(ListView list)
        {
            using (var shot = new System.Drawing.Bitmap(1, 1))
            {
                using (var g = System.Drawing.Graphics.FromImage(shot))
                {
                    // The pixel lies 10 px in from the list's right edge and 5 px below its client
                    // top, where the header strip is. Any colour but pure white counts as shown,
                    // so the list must be on screen and uncovered when this runs.
                    g.CopyFromScreen(list.PointToScreen(new System.Drawing.Point(list.ClientSize.Width - 10, 5)), System.Drawing.Point.Empty, shot.Size);
                }
                return shot.GetPixel(0, 0).ToArgb() != System.Drawing.Color.White.ToArgb();
            }
        }

        internal static void OpenWindow(MainPopup p)
        {
            // What a double-click on the tray icon raises.
            typeof(NotifyIcon).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Ui.Get<NotifyIcon>(p, "tray_notifyIcon1"), new object[] { EventArgs.Empty });
        }

        [Fact]
        public void Job01_StartMakesTheUserFolderLogsCopiesTheTemplateAndRunsTheTrayProgram()
        {
            // Sets XDG_CONFIG_HOME to a new temporary folder and returns the program's folder
            // under it uncreated, so the program must make it.
            string dir = Host.User();
            Ui ui = Ui.Run(u =>
            {
                // Any settings dialog that opens is closed at once, so no printer is registered.
                u.On<SettingStatus>(s => s.Close());
                RunMain();
            });
            // The new registration file holds only the placeholder entry ---NoData---, the same
            // form Job11 expects after the last printer is deleted.
            Assert.Contains("---NoData---", File.ReadAllText(Path.Combine(dir, S.AppDataFile[1])));
            Assert.Contains("起動", File.ReadAllText(LogFile(dir)));
            Assert.Equal(new[] { S.InfoMessage[9], S.ErrMessage[12] }, ui.Shown);
        }

        [Fact]
        public void Job02_FirstRegistrationOpensTheSettingsAndMonitorsThePrinterAdded()
        {
            // A file holding only the placeholder entry, with an empty port.
            Host.User(Host.Entry("---NoData---", ""));
            Ui ui = Ui.Run(u =>
            {
                u.On<SettingStatus>(s =>
                {
                    Ui.Click(s, "add_button1");
                    s.Close();
                });
                // Its setting_button1 saves the printer that the dialog offers.
                u.On<RegistSetting>(r => Ui.Click(r, "setting_button1"));
                // Popup shows the window and so runs Load. The rows are checked right after, so
                // the scripted dialogs must have run and closed before Show returns.
                MainPopup p = u.Popup();
                Assert.Equal(new[] { "DLP1" }, Rows(p).Items.Cast<ListViewItem>().Select(i => i.Text));
            });
            Assert.Equal(new[] { S.InfoMessage[9], S.InfoMessage[6], S.InfoMessage[8] }, ui.Shown);
            // The placeholder is replaced, not kept beside DLP1, and the untouched dialog saved
            // public and 10.
            Assert.Equal(new[] { "DLP1/public/10" }, Host.Registered());
        }

        [Fact]
        public void Job03_StartUpSyncUpdatesAChangedPortAndDeletesAPrinterNoLongerInstalled()
        {
            // DLP1's port, 9999, is not its CUPS queue's port, and GONE, with the default port,
            // has no CUPS queue at all.
            Host.User(Host.Entry("DLP1", "socket://127.0.0.1:9999"), Host.Entry("GONE"));
            Ui ui = Ui.Run(u => u.Popup());
            // The only message box names the deleted printer; the port is corrected without one.
            Assert.Equal(new[] { S.ErrMessage[14].Replace("%NAME%", "GONE") }, ui.Shown);
            Assert.Equal(new[] { "DLP1/public/10" }, Host.Registered());
            Assert.Contains("<PortName>" + Host.Port + "</PortName>", File.ReadAllText(Host.RegistFile));

            // A changed port that cannot be written back closes the window before monitoring starts.
            Host.User(Host.Entry("DLP1", "socket://127.0.0.1:9999"));
            // Only reading is shared, so the program's write of the corrected port fails while
            // this block lasts.
            using (new FileStream(Host.RegistFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                ui = Ui.Run(u => Assert.Null(Ui.Get<BackgroundWorker[]>(u.Popup(), "statusworkers")));
            }
            Assert.Equal(new[] { S.ErrMessage[16] }, ui.Shown);
        }

        [Fact]
        public void Job04_MonitoringShowsThePrintersStatusInItsRowAndLogsTheChange()
        {
            // The second printer's worker ends on its own: its polling value, edited by hand, does
            // not parse. The first printer's row goes on following its printer.
            string dir = Host.User(Host.Entry("DLP1"), Host.Entry("DLP2", "socket://127.0.0.1:9102", polling: "x"));
            // A second queue on port 9102, built from DLP1's PPD. It is removed in finally because
            // every test shares the queue list.
            Host.Sh("lpadmin -p DLP2 -E -v socket://127.0.0.1:9102 -P /etc/cups/ppd/DLP1.ppd");
            try
            {
                Ui.Run(u =>
                {
                    MainPopup p = u.Popup();
                    OpenWindow(p);
                    // The agent is changed only after DLP2's worker has ended, so the change below
                    // is seen with that worker gone.
                    Ui.Until(() => !Ui.Get<BackgroundWorker[]>(p, "statusworkers")[1].IsBusy);
                    Host.Printer(2, 'i', "8");
                    // Sub-item 2 is the row's status column; Until fails the test after 30 s.
                    Ui.Until(() => Rows(p).Items[0].SubItems[2].Text == S.PopupStatusInfo[2]);
                });
            }
            finally
            {
                Host.PrinterReset();
                Host.Sh("lpadmin -x DLP2");
            }
            // The log is read after Ui.Run has ended and the workers have stopped.
            Assert.Contains(": DLP1 : " + Host.Message(1), File.ReadAllText(LogFile(dir)));
        }

        [Fact]
        public void Job05_AnAlertWhilePrintingPopsUpTheWindowAndThePrintersDetailThenHidesWhenItClears()
        {
            Host.User(Host.Entry("DLP1"));
            Host.Printer(2, 'i', "9");
            // The job stays processing because nothing listens on the queue's port.
            Host.Print();
            try
            {
                Ui.Run(u =>
                {
                    MainPopup p = u.Popup();
                    // OnScreen would throw on a null window, so the field is awaited first.
                    Ui.Until(() => Ui.Get<DetailStatus>(p, "DispDetailStatus") != null);
                    Ui.Until(() => OnScreen(p) && OnScreen(Ui.Get<DetailStatus>(p, "DispDetailStatus")));
                    Assert.True(p.prinfo[0].popupdisply);
                    Assert.Equal(0, Ui.Get<int>(p, "selectindex"));
                    Host.Printer(2, 'i', "0");
                    // Putting the value back to 0 is what must hide the window.
                    Ui.Until(() => !OnScreen(p));
                });
            }
            finally
            {
                // Cancelled and reset here because later tests share queue DLP1 and the agent.
                Host.CancelJobs();
                Host.PrinterReset();
            }
        }

        [Fact]
        public void Job06_TheWindowStartsInTheTrayItsIconShowsItARowOpensTheDetailAndCloseHidesIt()
        {
            Host.User(Host.Entry("DLP1"));
            // The action runs from a timer inside Application.Run's loop, and Wait and Until pump
            // nested loops from there. p.Close in finally ends Application.Run; without it the
            // thread would outlast Ui.Run's 120 s limit.
            Ui.Run(u => u.RunApp(p =>
            {
                try
                {
                    Ui.Wait(1000);
                    // Application.Run has shown and activated the window, yet a second later it is
                    // not on screen.
                    Assert.False(OnScreen(p));
                    OpenWindow(p);
                    Ui.Until(() => OnScreen(p) && HeaderShown(Rows(p)));
                    Button detail = Ui.Get<Button>(p, "detailview_button1");
                    Assert.False(detail.Enabled);
                    Rows(p).Items[0].Selected = true;
                    // Selecting a row is what enables the detail button.
                    Assert.True(detail.Enabled);
                    detail.PerformClick();
                    DetailStatus d = Ui.Get<DetailStatus>(p, "DispDetailStatus");
                    Ui.Until(() => OnScreen(d));
                    System.Drawing.Rectangle where = d.Bounds;
                    Ui.Click(p, "close_button2");
                    Ui.Until(() => !OnScreen(p));
                    // The pointer where the detail window was finds no window of it left behind.
                    Host.Sh("xdotool mousemove " + (where.X + 40) + " " + (where.Y + 40) + " sleep 0.2 mousemove_relative 5 5");
                    Ui.Wait(1000);
                    OpenWindow(p);
                    // The headers are checked again after hiding and reopening, so a reopened list
                    // that loses its header strip fails here.
                    Ui.Until(() => OnScreen(p) && HeaderShown(Rows(p)));
                }
                finally
                {
                    p.Close();
                }
            }));
        }

        [Fact]
        public void Job07_TheDetailShowsThePrintersOwnConditionAndDeletesThePrintingJob()
        {
            Host.User(Host.Entry("DLP1"));
            // Message(25) is the third ":::" field of PrinterStatusInfo[25]. The suffix means the
            // label can match only the agent's own text, not the configured one.
            string own = Host.Message(25) + " 0123";
            Host.Printer(2, 'i', "64");
            Host.Printer(3, 's', own);
            Host.Print();
            try
            {
                Ui.Run(u =>
                {
                    MainPopup p = u.Popup();
                    OpenWindow(p);
                    Rows(p).Items[0].Selected = true;
                    Ui.Click(p, "detailview_button1");
                    DetailStatus d = Ui.Get<DetailStatus>(p, "DispDetailStatus");
                    Ui.Until(() => Ui.Get<Label>(d, "stscondition_label2_1").Text == own);
                    // The code label is the first two ":::" fields joined with nothing between:
                    // for an entry A:::B:::C it reads AB, while Message gives C.
                    Assert.Equal(string.Join("", S.PrinterStatusInfo[25].Split(new[] { ":::" }, StringSplitOptions.None).Take(2)),
                        Ui.Get<Label>(d, "stscode_label1_1").Text);
                    Assert.Equal(S.DetailStatusUI[0] + "DLP1", Ui.Get<Label>(d, "prname_label1").Text);
                    Assert.NotNull(Ui.Get<PictureBox>(d, "detailstatus_pictureBox1").Image);
                    Button delete = Ui.Get<Button>(d, "delejob_button1");
                    Ui.Until(() => delete.Enabled);
                    delete.PerformClick();
                    // This is checked right after the click, so the job must be gone from CUPS
                    // before the handler returns. lpstat -o prints nothing for an empty queue, and
                    // Host.Sh returns stderr too, so an error also fails the check.
                    Assert.Equal("", Host.Sh("lpstat -o DLP1"));
                    // The button's turning off may lag behind the deletion; up to 10 s is allowed.
                    Ui.Until(() => !delete.Enabled, 10);
                });
            }
            finally
            {
                Host.CancelJobs();
                Host.PrinterReset();
            }
        }

        [Fact]
        public void Job08_SettingsFromTheTrayStopsTheWorkersAndRestartsMonitoring()
        {
            Host.User(Host.Entry("DLP1", polling: "1"));
            Ui.Run(u =>
            {
                MainPopup p = u.Popup();
                // The workers idle: the window is in the tray and nothing prints.
                Ui.Wait(3000);
                // The old array is kept so the test can check that these workers end and that a
                // new array replaces it.
                BackgroundWorker[] before = Ui.Get<BackgroundWorker[]>(p, "statusworkers");
                string[] listed = null;
                u.On<SettingStatus>(s =>
                {
                    listed = Rows(s, "settingstatus_listView1").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    s.Close();
                });
                // The click returns only once the dialog has closed, so listed is filled by the
                // next line.
                Ui.Get<ToolStripMenuItem>(p, "setting_ToolStripMenuItem").PerformClick();
                Assert.Equal(new[] { "DLP1" }, listed);
                Ui.Until(() => before.All(w => !w.IsBusy));
                BackgroundWorker[] after = Ui.Get<BackgroundWorker[]>(p, "statusworkers");
                // A new array, not the old one reused.
                Assert.NotSame(before, after);
                Assert.True(after.All(w => w.IsBusy));
            });
        }

        [Fact]
        public void Job09_AddOffersTheUnregisteredMonitoredPrinterAndSavesIt()
        {
            Host.User(Host.Entry("DLP1"));
            // DLP2 is installed but not registered, so it is the only printer Add may offer; DLP1
            // is already registered.
            Host.Sh("lpadmin -p DLP2 -E -v socket://127.0.0.1:9102 -P /etc/cups/ppd/DLP1.ppd");
            string[] offered = null;
            string shown = null;
            try
            {
                Ui ui = Ui.Run(u =>
                {
                    u.On<SettingStatus>(s =>
                    {
                        Ui.Click(s, "add_button1");
                        s.Close();
                    });
                    u.On<RegistSetting>(r =>
                    {
                        offered = Ui.Get<ComboBox>(r, "prname_comboBox1").Items.Cast<string>().ToArray();
                        shown = Ui.Get<Label>(r, "portname_label3_1").Text + " " + Ui.Get<Label>(r, "ipaddr_label4_1").Text + " "
                            + Ui.Get<TextBox>(r, "community_textBox1").Text;
                        Ui.Click(r, "setting_button1");
                    });
                    // Owner gives a main window that is not shown; ShowDialog blocks until the
                    // script closes the dialog.
                    new SettingStatus().ShowDialog(u.Owner());
                });
                Assert.Equal(new[] { S.InfoMessage[6], S.InfoMessage[8] }, ui.Shown);
            }
            finally
            {
                Host.Sh("lpadmin -x DLP2");
            }
            Assert.Equal(new[] { "DLP2" }, offered);
            // The port is DLP2's device URI, the address is its host, and the community box shows
            // SettingValue[4].
            Assert.Equal("socket://127.0.0.1:9102 127.0.0.1 " + S.SettingValue[4], shown);
            Assert.Equal(new[] { "DLP1/public/10", "DLP2/public/10" }, Host.Registered());
        }

        /// <summary>The settings dialog with the rows registered, running the script given.</summary>
        internal static Ui Settings(Action<SettingStatus> script, Action<RegistSetting> regist = null)
        {
            // The SettingStatus script always closes the dialog, and a RegistSetting with no
            // script is closed without its setting button. This lets ShowDialog return and Ui.Run
            // end.
            return Ui.Run(u =>
            {
                u.On<SettingStatus>(s =>
                {
                    script(s);
                    s.Close();
                });
                u.On<RegistSetting>(regist ?? (r => r.Close()));
                new SettingStatus().ShowDialog(u.Owner());
            });
        }

        [Fact]
        public void Job10_ChangeSavesTheNewCommunity()
        {
            Host.User(Host.Entry("DLP1"));
            Ui ui = Settings(
                s =>
                {
                    Rows(s, "settingstatus_listView1").Items[0].Selected = true;
                    // Change opens RegistSetting for the selected row, where the script below
                    // edits only the community.
                    Ui.Click(s, "change_button2");
                },
                r =>
                {
                    Ui.Get<TextBox>(r, "community_textBox1").Text = "abc";
                    Ui.Click(r, "setting_button1");
                });
            Assert.Equal(new[] { S.InfoMessage[7], S.InfoMessage[5] }, ui.Shown);
            Assert.Equal(new[] { "DLP1/abc/10" }, Host.Registered());
        }

        [Fact]
        public void Job11_DeletingTheLastPrinterLeavesTheNoDataEntry()
        {
            Host.User(Host.Entry("DLP1"));
            Ui ui = Settings(s =>
            {
                Rows(s, "settingstatus_listView1").Items[0].Selected = true;
                Ui.Click(s, "delete_button3");
                // Ui answers a Yes/No box with Yes, so a confirmation does not stop the deletion.
                Assert.Empty(Rows(s, "settingstatus_listView1").Items);
            });
            Assert.Equal(new[] { S.InfoMessage[3].Replace("%DRIVERNAME%", "DLP1") }, ui.Shown);
            Assert.Equal(new[] { "---NoData---/public/10" }, Host.Registered());
        }

        [Fact]
        public void Job12_ANewPollingIntervalIsSavedForEveryPrinter()
        {
            Host.User(Host.Entry("DLP1"));
            Ui ui = Settings(s =>
            {
                Button set = Ui.Get<Button>(s, "set_button4");
                Assert.False(set.Enabled);
                // Index 2 of the polling list is saved as 30, as the file check shows; only a
                // change enables the set button.
                Ui.Get<ComboBox>(s, "polling_comboBox1").SelectedIndex = 2;
                Assert.True(set.Enabled);
                set.PerformClick();
                Assert.False(set.Enabled);
            });
            Assert.Equal(new[] { S.InfoMessage[4], S.InfoMessage[5] }, ui.Shown);
            // With one printer, DLP1's polling goes from 10 to 30.
            Assert.Equal(new[] { "DLP1/public/30" }, Host.Registered());
        }

        [Fact]
        public void Job13_ExitFromTheTrayAsksThenEndsTheProgram()
        {
            Host.User(Host.Entry("DLP1"));
            Ui ui = Ui.Run(u =>
            {
                // RunApp returns only when Application.Run ends, after Ui has answered the exit
                // question.
                MainPopup p = u.RunApp(q => Ui.Get<ToolStripMenuItem>(q, "exit_ToolStripMenuItem").PerformClick());
                Assert.True(p.IsDisposed);
            });
            Assert.Equal(new[] { S.InfoMessage[10] }, ui.Shown);
        }

        [Fact]
        public void Job14_TheDebugLogWritesTimestampedLinesInTheUserFolder()
        {
            string dir = Host.User();
            // Host.User without entries creates no folder.
            Directory.CreateDirectory(dir);
            new LogControl().OutputDebugLog("テスト");
            // The anchors cover the whole file: one line with the date, the time with
            // milliseconds, the text, and a bare newline with no carriage return.
            Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d:\d{3}:テスト\n$", File.ReadAllText(LogFile(dir)));
        }
    }
}
