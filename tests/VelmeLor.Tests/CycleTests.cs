using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace VelmeLor.Tests
{
    /// <summary>The transfer cycle against the web service stand-in, its stop, close and error paths.</summary>
    [Collection("Agent")]
    public class CycleTests
    {
        private static readonly string Outbox = Path.Combine(Agent.Data, "outbox", "1");

        public CycleTests()
        {
            Agent.Reset();
            // Two of these names map to an upload type, as RuleTests shows, and notas.xls maps to
            // none, which is where "2 de 3" comes from.
            foreach (var name in new[] { "OE 15.xls", "Líneas de Transporte 2.xls", "notas.xls" })
                File.WriteAllText(Path.Combine(Agent.Work, name), "hoja " + name);
            Directory.CreateDirectory(Outbox);
            File.WriteAllText(Path.Combine(Outbox, "uno.csv"), "a,b\n1,2\n");
            File.WriteAllText(Path.Combine(Outbox, "dos.csv"), "c\n3\n");
        }

        [Fact]
        public void IniciarUploadsTypedFilesDownloadsWaitingCsvsAndRecordsTheCycle()
        {
            Agent.WriteConfig();
            // Reset does not delete the daily log, so only text appended after this offset counts
            // as this run's output.
            var logStart = File.Exists(Agent.DailyLog) ? File.ReadAllText(Agent.DailyLog).Length : 0;

            Agent.Run(typeof(CycleTests), nameof(RunsOneCycle));

            var uploads = Path.Combine(Agent.Data, "uploads", "1");
            Assert.Equal("hoja OE 15.xls", File.ReadAllText(Path.Combine(uploads, "BoardingOrder", "OE 15.xls")));
            Assert.Equal("hoja Líneas de Transporte 2.xls", File.ReadAllText(Path.Combine(uploads, "TransportLineExcel", "Líneas de Transporte 2.xls")));
            // In ordinal order, the two downloaded CSVs sit around notas.xls, which stays because
            // it was not uploaded. The two typed spreadsheets are gone from the folder.
            Assert.Equal(new[] { "dos.csv", "notas.xls", "uno.csv" }, Directory.GetFiles(Agent.Work).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal("a,b\n1,2\n", File.ReadAllText(Path.Combine(Agent.Work, "uno.csv")));
            Assert.Empty(Directory.GetFiles(Outbox));
            // Single also proves the cycle recorded exactly one run.
            Assert.Equal(DateTime.Today, Agent.ReadConfig().LastRunList.Single().Date);
            var log = File.ReadAllText(Agent.DailyLog).Substring(logStart);
            Assert.Contains("Carga terminada, archivos cargados: 2 de 3", log);
            Assert.Contains("Descarga finalizada, archivos descargados: 2 de 2", log);
            Assert.Contains("Descarga finalizada, archivos descargados: 2 de 2", Agent.EventLogText);
            var appLog = Agent.AppLog;
            Assert.Contains("\tdemo\tConnector Turn On", appLog);
            Assert.Contains("\tdemo\tCarga terminada, archivos cargados: 2 de 3", appLog);
            Assert.Contains("\tdemo\tDescarga finalizada, archivos descargados: 2 de 2", appLog);
        }

        public static void RunsOneCycle(Ui ui)
        {
            ui.Click("BtnStartUpload");
            // Once the results show "En espera...", the scenario returns, and Agent.Main ends the
            // child with exit code 0.
            ui.WaitForResults("En espera...");
        }

        [Fact]
        public void DetenerStopsTheCycleAndIniciarStartsANewOneThatFindsNothingLeft()
        {
            Agent.WriteConfig();

            Agent.Run(typeof(CycleTests), nameof(StopsAndStartsAgain));
        }

        public static void StopsAndStartsAgain(Ui ui)
        {
            RunsOneCycle(ui);
            ui.Click("BtnStop");
            // The asserts below only make sense once the worker thread has ended and the window
            // has settled.
            ui.WaitForTheCycleToEnd();
            Assert.Contains("Proceso Detenido!", ui.Text("txtResults"));
            Assert.True(ui.Enabled("BtnStartUpload"));
            Assert.Equal("Detener", ui.Text("BtnStop"));

            ui.Click("BtnStartUpload");
            // The first cycle took both CSVs.
            ui.WaitForResults("No se encontraron archivos para descargar");
        }

        [Fact]
        public void DetenerDuringTheUploadKeepsIniciarOffUntilTheCycleHasEnded()
        {
            Agent.WriteConfig();

            Agent.Run(typeof(CycleTests), nameof(StopsDuringTheUpload));

            // Detener took effect after the first file, whichever the folder listed first.
            Assert.Matches("\tdemo\tCarga terminada, archivos cargados: [01] de 3", Agent.AppLog);
        }

        public static void StopsDuringTheUpload(Ui ui)
        {
            var results = ui.Control<TextBox>("txtResults");
            bool? iniciarOnWhileTheCycleRuns = null;
            // The handler has to be attached on the window's thread. The text check makes it click
            // Detener only once, while the button still reads Detener.
            ui.Form.Invoke((Action)(() => results.TextChanged += (sender, e) =>
            {
                // The worker waits while this runs on the window's thread.
                if (results.Text.Contains("Subiendo archivo") && ui.Control<Button>("BtnStop").Text == "Detener")
                    ui.Control<Button>("BtnStop").PerformClick();
                // The flag stays null until the upload reports its end, so Assert.False below
                // fails if that report never comes.
                if (results.Text.Contains("Carga terminada") && iniciarOnWhileTheCycleRuns == null)
                    iniciarOnWhileTheCycleRuns = ui.Control<Button>("BtnStartUpload").Enabled;
            }));
            ui.Click("BtnStartUpload");
            ui.WaitForTheCycleToEnd();
            Assert.False(iniciarOnWhileTheCycleRuns);
            Assert.True(ui.Enabled("BtnStartUpload"));
        }

        [Fact]
        public void ClosingTheWindowStopsTheCycleSendsShutDownAndEndsTheProcess()
        {
            Agent.WriteConfig();

            var output = Agent.Run(typeof(CycleTests), nameof(ClosesDuringTheWait));

            // If Close ends the process, the scenario never prints. A process that survives 60
            // seconds prints "Scenario failed" and exits with 1, which Run turns into a failed
            // test.
            Assert.DoesNotContain("Scenario", output);
            Assert.Contains("\tdemo\tConnector Shut Down", Agent.AppLog);
        }

        public static void ClosesDuringTheWait(Ui ui)
        {
            RunsOneCycle(ui);
            // BeginInvoke is used so the scenario thread does not wait for Close to return.
            ui.Form.BeginInvoke((Action)ui.Form.Close);
            Thread.Sleep(60000);
            throw new TimeoutException("The process did not end.");
        }

        [Fact]
        public void AutorunInConfigTxtStartsTheCycleAtStart()
        {
            Agent.WriteConfig(autorun: true);

            Agent.Run(typeof(CycleTests), nameof(RunsByItself));

            Assert.Contains("\tdemo\tConnector Turn On", Agent.AppLog);
            // An empty outbox shows the download happened with no click on Iniciar.
            Assert.Empty(Directory.GetFiles(Outbox));
        }

        public static void RunsByItself(Ui ui)
        {
            ui.WaitForResults("En espera...");
            // While autorun is on, Iniciar stays off and BtnAutoRun offers to turn it off.
            Assert.False(ui.Enabled("BtnStartUpload"));
            Assert.Equal("No iniciar automáticamente al ejecutar en segundo plano", ui.Text("BtnAutoRun"));
        }

        [Fact]
        public void WrongPasswordWrongTokenAndBlankFolderEachStopTheCycle()
        {
            Agent.WriteConfig();

            Agent.Run(typeof(CycleTests), nameof(FailsThreeWays));

            var events = Agent.EventLogText;
            Assert.Contains("Error de autenticación de usuario", events);
            Assert.Contains("Token inválido, verifica que sea correcto y vuelve a intentarlo", events);
            Assert.Contains("No se ha seleccionado la carpeta de trabajo", events);
            Assert.Contains("\tdemo\tThe work folder has not been selected", Agent.AppLog);
            Assert.False(Directory.Exists(Path.Combine(Agent.Data, "uploads")));
        }

        public static void FailsThreeWays(Ui ui)
        {
            // The bad password goes in through the window, while Config.txt keeps the right one.
            // The next two faults go in by rewriting Config.txt between clicks.
            ui.Set("txtPassword", "mala");
            FailsWith(ui, "Error de autenticación de usuario");

            ui.Set("txtPassword", Agent.Password);
            Agent.WriteConfig(token: "987654321");
            FailsWith(ui, "Token inválido, verifica que sea correcto y vuelve a intentarlo");

            // WriteConfig replaces only a null folder, so "" passes through and CreateXml leaves
            // DownloadPath out of the XML.
            Agent.WriteConfig(folder: "");
            FailsWith(ui, "No se ha seleccionado la carpeta de trabajo");
        }

        private static void FailsWith(Ui ui, string message)
        {
            ui.Click("BtnStartUpload");
            ui.WaitForMessage(message);
            // Each failure must still let the worker end, turn Iniciar back on, and never reach
            // the wait.
            ui.WaitForTheCycleToEnd();
            Assert.True(ui.Enabled("BtnStartUpload"));
            Assert.DoesNotContain("En espera...", ui.Text("txtResults"));
        }
    }
}
