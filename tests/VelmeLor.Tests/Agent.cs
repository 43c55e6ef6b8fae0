using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using VelmeLor.BC;
using VelmeLor.VEM;
using VelmeLorWsStub;
using Xunit;

namespace VelmeLor.Tests
{
    /// <summary>
    /// Runs the agent's window in a child process of its own, started from '/' as the README
    /// starts the program, against the web service stand-in that this test run starts on a free
    /// loopback port. The test names a scenario, a static method taking a <see cref="Ui"/>, that
    /// the child runs against the window once it is shown.
    /// </summary>
    public static class Agent
    {
        public const string User = "demo", Password = "demo123", Token = "123456789";
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "velmelor-tests");
        public static readonly string Data = Path.Combine(Root, "ws"), Work = Path.Combine(Root, "work"), EventLog = Path.Combine(Root, "eventlog");
        /// <summary>The stand-in's port; it starts on first use.</summary>
        private static readonly Lazy<int> StandInPort = new Lazy<int>(StartStandIn);

        /// <summary>Config.txt where Form1 puts it: its path from the CodeBase, read from '/'.</summary>
        public static readonly string ConfigTxt = "/" + Path.GetDirectoryName(typeof(Form1).Assembly.GetName().CodeBase).Substring(6) + "\\Config.txt";

        /// <summary>Today's log file as Form1 names it, read from '/'.</summary>
        public static string DailyLog => "/Logs\\" + DateTime.Now.Year + "\\" + DateTime.Now.ToString("MMMM", CultureInfo.CreateSpecificCulture("en-US")) + "\\Log_" + DateTime.Now.ToShortDateString().Replace("/", "_") + ".txt";

        /// <summary>
        /// Starts the stand-in and gives the child, this exe, the agent's App.config settings,
        /// pointed at it: the web-service client reads them from the entry assembly's config.
        /// </summary>
        private static int StartStandIn()
        {
            Directory.CreateDirectory(Data);
            File.WriteAllText(Path.Combine(Data, "partners.txt"), User + ";" + Password + ";1;" + Token + "\nother;secret;2;987654321\n");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            new StubServer(port, Data).Start();
            var agent = XDocument.Load(Path.Combine(Bin, "VelmeLor.exe.config")).Root;
            var settings = agent.Element("appSettings");
            settings.Elements().Single(a => (string)a.Attribute("key") == "VelmeLorWsUrl").SetAttributeValue("value", "http://127.0.0.1:" + port + "/VelmeLorWs.asmx");
            var path = Path.Combine(Bin, "VelmeLor.Tests.exe.config");
            var config = XDocument.Load(path);
            config.Root.Element("appSettings")?.Remove();
            config.Root.AddFirst(settings);
            var runtime = config.Root.Element("runtime");
            runtime.Element("legacyUnhandledExceptionPolicy")?.Remove();
            runtime.AddFirst(agent.Element("runtime").Element("legacyUnhandledExceptionPolicy"));
            config.Save(path);
            return port;
        }

        /// <summary>Clears what an earlier test left: Config.txt, the folders and the stand-in's files.</summary>
        public static void Reset()
        {
            File.Delete(ConfigTxt);
            foreach (var dir in new[] { Work, EventLog, Path.Combine(Data, "outbox"), Path.Combine(Data, "downloaded"), Path.Combine(Data, "uploads") })
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            File.Delete(Path.Combine(Data, "applog.txt"));
            Directory.CreateDirectory(Work);
        }

        public static void WriteConfig(string password = Password, string token = Token, string folder = null, bool autorun = false)
        {
            File.WriteAllText(ConfigTxt, XmlCreatorBc.CreateXml(new ConfigurationVem
            {
                UserName = User, Password = password, Token = token, PartnerId = 1, AppId = 1,
                DownloadPath = folder ?? Work, Autorun = autorun
            }));
        }

        public static ConfigurationVem ReadConfig()
        {
            var config = new ConfigurationVem();
            XmlCreatorBc.GetDataFromXml(File.ReadAllText(ConfigTxt), config);
            return config;
        }

        public static string AppLog => File.ReadAllText(Path.Combine(Data, "applog.txt"));

        public static string EventLogText => string.Join("\n", Directory.GetFiles(EventLog, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));

        /// <summary>
        /// Starts the window in a child process, runs the scenario and returns what the child
        /// printed: each message box's text and the scenario's outcome. Fails the test when the
        /// child fails or does not end in time.
        /// </summary>
        public static string Run(Type scenarioClass, string scenario)
        {
            _ = StandInPort.Value;
            var start = new ProcessStartInfo("mono", "--debug \"" + Path.Combine(Bin, "VelmeLor.Tests.exe") + "\" \"" + scenarioClass.FullName + "\" " + scenario)
            {
                WorkingDirectory = "/",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + EventLog;
            start.EnvironmentVariables["HOME"] = Root;
            using (var child = Process.Start(start))
            {
                var error = child.StandardError.ReadToEndAsync();
                var output = child.StandardOutput.ReadToEndAsync();
                if (!child.WaitForExit(120000))
                {
                    child.Kill();
                    Assert.Fail("The agent did not end in time:\n" + output.Result);
                }
                Assert.True(child.ExitCode == 0, "Exit code " + child.ExitCode + ":\n" + output.Result + error.Result);
                return output.Result;
            }
        }

        /// <summary>The child: builds the window as Program.Main does and runs the scenario once it is shown.</summary>
        [STAThread]
        public static void Main(string[] args)
        {
            var scenario = Type.GetType(args[0]).GetMethod(args[1]);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var form = new Form1();
            form.Shown += (sender, e) => new Thread(() =>
            {
                try
                {
                    scenario.Invoke(null, new object[] { new Ui(form) });
                    Console.WriteLine("Scenario passed");
                    Environment.Exit(0);
                }
                catch (Exception exception)
                {
                    Console.WriteLine("Scenario failed: " + (exception.InnerException ?? exception));
                    Environment.Exit(1);
                }
            }) { IsBackground = true }.Start();
            Application.Run(form);
        }
    }

    /// <summary>
    /// What a scenario does with the window, from its own thread. Message boxes are closed as
    /// they open, and their texts printed and kept.
    /// </summary>
    public class Ui
    {
        public readonly Form1 Form;
        private readonly List<string> Messages = new List<string>();

        public Ui(Form1 form)
        {
            Form = form;
            new Thread(CloseMessageBoxes) { IsBackground = true }.Start();
        }

        public T Control<T>(string name) => (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

        public string Text(string control) => (string)Form.Invoke((Func<string>)(() => Control<Control>(control).Text));

        public void Set(string control, string text) => Form.Invoke((Action)(() => Control<Control>(control).Text = text));

        /// <summary>Clicks and waits for the handler to end; a dialog it opens must be closed first.</summary>
        public void Click(string button) => Form.EndInvoke(ClickLater(button));

        /// <summary>Clicks as a user does, on the button's tab, without waiting.</summary>
        public IAsyncResult ClickLater(string button) => Form.BeginInvoke((Action)(() =>
        {
            var target = Control<Button>(button);
            var page = target.Parent;
            while (!(page is TabPage))
                page = page.Parent;
            Control<TabControl>("tabControl1").SelectedTab = (TabPage)page;
            target.PerformClick();
        }));

        public void WaitFor(Func<bool> condition, string what)
        {
            for (var waited = 0; !condition(); waited += 100)
            {
                if (waited > 60000)
                    throw new TimeoutException("Waited in vain for " + what + ". Results:\n" + Text("txtResults"));
                Thread.Sleep(100);
            }
        }

        public void WaitForResults(string text) => WaitFor(() => Text("txtResults").Contains(text), "\"" + text + "\"");

        public void WaitForMessage(string text) => WaitFor(() => { lock (Messages) return Messages.Contains(text); }, "message \"" + text + "\"");

        /// <summary>Waits until the cycle's thread has ended, as a user waits for the agent to settle.</summary>
        public void WaitForTheCycleToEnd() => WaitFor(() => Control<Thread>("_workerThread")?.IsAlive != true, "the cycle to end");

        public bool Enabled(string control) => (bool)Form.Invoke((Func<bool>)(() => Control<Control>(control).Enabled));

        private void CloseMessageBoxes()
        {
            var messageBox = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic);
            var closed = new HashSet<Form>();
            while (true)
            {
                Thread.Sleep(100);
                List<Form> boxes;
                try
                {
                    boxes = Application.OpenForms.Cast<Form>().Where(f => f.GetType() == messageBox && f.IsHandleCreated && !closed.Contains(f)).ToList();
                }
                catch (InvalidOperationException)
                {
                    continue; // a form opened or closed meanwhile
                }
                foreach (var box in boxes)
                {
                    closed.Add(box);
                    var text = (string)messageBox.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    Console.WriteLine("MessageBox: " + text);
                    lock (Messages)
                        Messages.Add(text);
                    box.BeginInvoke((Action)box.Close);
                }
            }
        }
    }
}
