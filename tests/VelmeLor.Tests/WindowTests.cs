/*
 * Tests of the configuration window. Each fact prepares the shared Agent state, mostly with
 * WriteConfig, then has Agent.Run call one of this class's static methods by name with a Ui handle
 * to the running window. That method drives the controls and asserts on them, and the fact then
 * checks the returned output or reads config.txt back. The Collection attribute puts these tests
 * in the "Agent" collection, so xUnit does not run them in parallel with other tests in that
 * collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace VelmeLor.Tests
{
    /// <summary>The window and its configuration jobs.</summary>
    [Collection("Agent")]
    public class WindowTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so this reset runs before every test.
        /// </summary>
        public WindowTests() => Agent.Reset();

        [Fact]
        public void FirstStartOpensTheWindowAndWritesConfigTxtFromTheFields()
        {
            // No WriteConfig comes first here, unlike the other facts, so the values checked below
            // are the ones the window writes from its fields.
            Agent.Run(typeof(WindowTests), nameof(ShowsTabsLogoAndIcon));

            var config = Agent.ReadConfig();
            Assert.Equal("escribe tu usuario", config.UserName);
            Assert.Equal("escribe tu contraseña", config.Password);
            Assert.Equal(1, config.PartnerId);
            Assert.Equal(1, config.AppId);
            Assert.False(config.Autorun);
        }

        public static void ShowsTabsLogoAndIcon(Ui ui)
        {
            Assert.Equal(new[] { "Transmisión de datos", "Configuraciones" }, ui.Control<TabControl>("tabControl1").TabPages.Cast<TabPage>().Select(p => p.Text));
            Assert.NotNull(ui.Control<PictureBox>("pictureBox1").Image);
            Assert.NotNull(ui.Form.Icon);
            // Waits until the results show "Creando archivo" before the run returns.
            ui.WaitForResults("Creando archivo");
        }

        [Fact]
        public void SaveRefusesABlankFieldAndOtherwiseWritesConfigTxt()
        {
            Agent.WriteConfig();

            var output = Agent.Run(typeof(WindowTests), nameof(SavesConfiguration));

            Assert.Contains("MessageBox: Ingresa el Token", output);
            // The message must appear exactly once, so the click with a blank token must not
            // report a save.
            Assert.Single(output.Split('\n'), line => line.StartsWith("MessageBox: Información actualizada"));
            var config = Agent.ReadConfig();
            Assert.Equal(("otro", "nuevo-token", 7d, "/tmp/otra"), (config.UserName, config.Token, config.PartnerId, config.DownloadPath));
        }

        public static void SavesConfiguration(Ui ui)
        {
            // A space-only token counts as blank, so config.txt still holds the token WriteConfig
            // wrote.
            ui.Set("txtToken", " ");
            ui.Click("BtnSaveConfig");
            Assert.Equal(Agent.Token, Agent.ReadConfig().Token);

            ui.Set("txtToken", "nuevo-token");
            ui.Set("txtUser", "otro");
            ui.Set("txtPartnerId", "7");
            ui.Set("Pathtbx", "/tmp/otra");
            ui.Click("BtnSaveConfig");
        }

        [Fact]
        public void LoadFillsTheFieldsFromConfigTxt()
        {
            Agent.WriteConfig();

            Agent.Run(typeof(WindowTests), nameof(LoadsConfiguration));
        }

        public static void LoadsConfiguration(Ui ui)
        {
            ui.Set("txtUser", "cambiado");
            ui.Set("Pathtbx", "/tmp/cambiada");
            // Loading replaces both edited fields with the values from config.txt.
            ui.Click("BtnLoadConfig");
            Assert.Equal(Agent.User, ui.Text("txtUser"));
            Assert.Equal(Agent.Work, ui.Text("Pathtbx"));
        }

        [Fact]
        public void FolderButtonFillsTheFolderBoxOrAsksForAFolder()
        {
            Agent.WriteConfig();

            var output = Agent.Run(typeof(WindowTests), nameof(ChoosesFolder));

            Assert.Contains("MessageBox: Debe seleccionar un directorio en donde se encuentren los archivos a subir", output);
        }

        public static void ChoosesFolder(Ui ui)
        {
            // OK picks Personal and fills the folder box, while Cancel leaves the box unchanged
            // and raises the message the fact checks.
            foreach (var answer in new[] { "OK", "Cancel" })
            {
                // The folder dialog is modal and blocks the click, so the click is started without
                // waiting; EndInvoke below waits for it to finish.
                var click = ui.ClickLater("BtnSelectDirectory");
                Form dialog = null;
                ui.WaitFor(() => (dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Browse For Folder" && f.Visible)) != null, "the folder dialog");
                // The dialog's controls are touched on its own UI thread through Invoke.
                dialog.Invoke((Action)(() =>
                {
                    var folders = dialog.Controls.OfType<TreeView>().Single();
                    // Nodes[0] is the tree's root, and Personal is one of its children.
                    folders.SelectedNode = folders.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Personal");
                    dialog.Controls.OfType<Button>().Single(b => b.Text == answer).PerformClick();
                }));
                ui.Form.EndInvoke(click);
            }
            // The dialog's Personal folder is $HOME.
            Assert.Equal(Agent.Root, ui.Text("Pathtbx"));
        }

        [Fact]
        public void AutorunButtonFlipsAutorunInConfigTxtAndItsLabel()
        {
            Agent.WriteConfig();

            Agent.Run(typeof(WindowTests), nameof(TogglesAutorun));
        }

        public static void TogglesAutorun(Ui ui)
        {
            // Each click flips Autorun in config.txt, and the button then names the opposite
            // action.
            ui.Click("BtnAutoRun");
            Assert.True(Agent.ReadConfig().Autorun);
            Assert.Equal("No iniciar automáticamente al ejecutar en segundo plano", ui.Text("BtnAutoRun"));

            ui.Click("BtnAutoRun");
            Assert.False(Agent.ReadConfig().Autorun);
            Assert.Equal("Iniciar automáticamente al ejecutar en segundo plano", ui.Text("BtnAutoRun"));
        }
    }
}
