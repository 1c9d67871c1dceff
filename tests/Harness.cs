namespace DLPSTM.Tests
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>
    /// Runs a test on a UI thread of its own. Every message box that the program opens is read,
    /// answered at once (Yes or OK) and so never waits for a person; every
    /// other window the test names gets its scripted action once it is shown.
    /// </summary>
    internal sealed class Ui
    {
        public readonly List<string> Shown = new List<string>();
        public readonly List<MainPopup> Popups = new List<MainPopup>();
        private readonly Dictionary<Type, Action<Form>> scripts = new Dictionary<Type, Action<Form>>();
        private readonly List<Form> shown = new List<Form>();
        private Exception failure;
        private bool quiet;

        public void On<T>(Action<T> script) where T : Form
        {
            scripts[typeof(T)] = f => script((T)f);
        }

        public static Ui Run(Action<Ui> body, int seconds = 120)
        {
            var ui = new Ui();
            Exception error = null;
            var thread = new Thread(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => ui.Tick();
                timer.Start();
                // What the program's window would end the program with.
                Application.ThreadException += (s, e) => ui.failure = ui.failure ?? e.Exception;
                try
                {
                    body(ui);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                try
                {
                    // Dialogs go first, the last shown first, while their owners can still lay
                    // themselves out; a dialog left to the finalizer fails at exit.
                    foreach (Form f in Enumerable.Reverse(ui.shown).Where(f => !(f is MainPopup)))
                    {
                        f.Dispose();
                    }
                    ui.StopWorkers();
                }
                catch (Exception ex)
                {
                    error = error ?? ex;
                }
                timer.Stop();
                error = error ?? ui.failure;
                // Undisposed, a main window's tray icon would be removed by the finalizer at exit.
                foreach (Form f in Application.OpenForms.Cast<Form>().Concat(ui.Popups).ToList())
                {
                    f.Dispose();
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(seconds * 1000), "the test's UI thread did not end in time");
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
            return ui;
        }

        /// <summary>A main window, not shown: the owner that the settings dialogs read.</summary>
        public MainPopup Owner()
        {
            var p = new MainPopup();
            Track(p);
            return p;
        }

        private void Track(MainPopup p)
        {
            Popups.Add(p);
            // Windows closes a window's owned windows with it. Mono leaves them open with no owner,
            // where the detail window's timer throws; the program has ended by then, a test has not.
            p.FormClosed += (s, e) => Array.ForEach(p.OwnedForms, o => o.Dispose());
        }

        /// <summary>The main window as the program starts it: shown, so that Load runs.</summary>
        public MainPopup Popup()
        {
            MainPopup p = Owner();
            p.Show();
            return p;
        }

        /// <summary>
        /// The main window run as Program.Main runs it (Application.Run shows it and activates it),
        /// with the action taken once its message loop runs.
        /// </summary>
        public MainPopup RunApp(Action<MainPopup> action)
        {
            MainPopup p = Owner();
            var later = new System.Windows.Forms.Timer { Interval = 300 };
            later.Tick += (s, e) =>
            {
                later.Stop();
                action(p);
            };
            later.Start();
            Application.Run(p);
            return p;
        }

        private void Tick()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (f is MainPopup && !Popups.Contains(f))
                {
                    Track((MainPopup)f);
                }
                if (!f.Visible || shown.Contains(f))
                {
                    continue;
                }
                shown.Add(f);
                if (f.GetType().Name == "MessageBoxForm")
                {
                    if (!quiet)
                    {
                        Shown.Add(Get<string>(f, "msgbox_text"));
                    }
                    bool yesNo = Get<MessageBoxButtons>(f, "msgbox_buttons") == MessageBoxButtons.YesNo;
                    f.DialogResult = yesNo ? DialogResult.Yes : DialogResult.OK;
                }
                else if (scripts.ContainsKey(f.GetType()))
                {
                    // Run after this tick: a script that opens a modal window must not hold the timer.
                    f.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            scripts[f.GetType()](f);
                        }
                        catch (Exception e)
                        {
                            failure = failure ?? e;
                            f.Close();
                        }
                    }));
                }
            }
        }

        /// <summary>Pumps this thread's messages until the condition holds.</summary>
        public static void Until(Func<bool> done, int seconds = 30)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "condition not met within " + seconds + " s");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Pumps this thread's messages for a while.</summary>
        public static void Wait(int milliseconds)
        {
            var clock = Stopwatch.StartNew();
            Until(() => clock.ElapsedMilliseconds > milliseconds);
        }

        /// <summary>
        /// Ends the monitoring workers the one way they always notice: the spooler stops. A
        /// scheduler that is not there is named for longer than a worker takes to look again.
        /// </summary>
        private void StopWorkers()
        {
            if (!Popups.Any(p => Get<BackgroundWorker[]>(p, "statusworkers") != null))
            {
                return;
            }
            quiet = true;
            Environment.SetEnvironmentVariable("CUPS_SERVER", "/nonexistent/cups.sock");
            try
            {
                Wait(3000);
            }
            finally
            {
                Environment.SetEnvironmentVariable("CUPS_SERVER", null);
            }
        }

        public static T Get<T>(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                {
                    return (T)f.GetValue(target);
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return Call(target, target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), args);
        }

        public static object Call(object target, MethodInfo method, params object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public static void Click(Form f, string button)
        {
            Get<Button>(f, button).PerformClick();
        }
    }

    /// <summary>The stand-in host and this test's user: per-user folder, printer agent, queues.</summary>
    internal static class Host
    {
        public static readonly XmlSetting Settings = new XmlSetting();
        public static readonly string ProgramDir = AppDomain.CurrentDomain.BaseDirectory;
        public const string Port = "socket://127.0.0.1:9101";

        /// <summary>A fresh per-user folder; with entries, a registration file holding them.</summary>
        public static string User(params string[] entries)
        {
            string home = Path.Combine(Path.GetTempPath(), "dlpstm-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            string dir = Path.Combine(home, Settings.AppDataFile[0]);
            if (entries.Length > 0)
            {
                Directory.CreateDirectory(dir);
                File.WriteAllText(RegistFile, "<RegistData>" + string.Concat(entries) + "</RegistData>");
            }
            return dir;
        }

        public static string RegistFile
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), Settings.AppDataFile[0], Settings.AppDataFile[1]); }
        }

        public static string Entry(string name, string port = Port, string community = "public", string polling = "10")
        {
            return "<PrinterStatusInformation><Name>" + name + "</Name><PortName>" + port + "</PortName><IPAddress>127.0.0.1</IPAddress><CommunityName>"
                + community + "</CommunityName><PollingValue>" + polling + "</PollingValue></PrinterStatusInformation>";
        }

        /// <summary>The names and communities in the registration file, as "name/community/polling".</summary>
        public static string[] Registered()
        {
            return System.Xml.Linq.XElement.Load(RegistFile).Elements("PrinterStatusInformation")
                .Select(e => e.Element("Name").Value + "/" + e.Element("CommunityName").Value + "/" + e.Element("PollingValue").Value).ToArray();
        }

        public static string Sh(string command)
        {
            var info = new ProcessStartInfo("/bin/sh", "-c \"" + command.Replace("\"", "\\\"") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                Assert.True(p.WaitForExit(30000), command);
                return output;
            }
        }

        /// <summary>Puts the printer agent's OID (OidInfo index, X = supply number) to a value.</summary>
        public static void Printer(int oid, char type, string value, int supply = 0)
        {
            Sh("snmpset -v1 -c private 127.0.0.1 " + Settings.OidInfo[oid].Replace("X", supply.ToString()) + " " + type + " '" + value + "'");
        }

        public static void PrinterReset()
        {
            Printer(0, 'o', Settings.TargetPrinter[0]);
            Printer(1, 'i', "1");
            Printer(2, 'i', "0");
            Printer(3, 's', "READY");
            for (int n = 1; n <= 9; n++)
            {
                Printer(4, 'i', "1", n);
                Printer(5, 'i', "100", n);
            }
        }

        /// <summary>A raw job on the queue, which stays printing: nothing listens on its port.</summary>
        public static void Print(string queue = "DLP1")
        {
            Sh("echo job | lp -d " + queue + " -o raw");
        }

        public static void CancelJobs()
        {
            Sh("cancel -a DLP1");
        }

        /// <summary>The message of PrinterStatusInfo entry N.</summary>
        public static string Message(int code)
        {
            return Settings.PrinterStatusInfo[code].Split(new[] { ":::" }, StringSplitOptions.None)[2];
        }

        /// <summary>Runs the action with ja/UIData.xml edited, then puts the file back.</summary>
        public static void WithUIData(Func<string, string> edit, Action action)
        {
            string path = Path.Combine(ProgramDir, "ja", "UIData.xml"), saved = File.ReadAllText(path);
            File.WriteAllText(path, edit(saved));
            try
            {
                action();
            }
            finally
            {
                File.WriteAllText(path, saved);
            }
        }
    }
}
