/*
 * Runs the software configuration panel against the FXGen game data provider, registered as a
 * package from the FXGen folder beside the test assembly. The constructor saves that provider's
 * games file and rewrites it with two games: an empty shooter.exe and an installed modded game. It
 * then sets FXGenExePath and opens the form on the panel. Dispose leaves and closes the form,
 * kills any fxgen process and restores the file and registry. Because the provider writes a chosen
 * profile to the file, closing and reopening the form shows whether a choice persists.
 */
extern alias controlpanel;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using controlpanel::Zentevik.velbeLio.Incubator.ControlPanel;

namespace velbeLio.Tests
{
    /// <summary>The software panel with the FXGen stand-ins registered as an installed package.</summary>
    public class FXGenTests : IDisposable
    {
        const string FxGenKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\velbeLio\Gaming FXGen";
        readonly string fxgenFolder = Path.Combine(Path.GetDirectoryName(typeof(Fixture).Assembly.Location), "FXGen");
        readonly string gamesFile, savedGames, shooter, modded;
        rentaTo form;
        Control panel;
        ListView list;

        public FXGenTests()
        {
            gamesFile = Path.Combine(fxgenFolder, "FXGenGames.txt");
            savedGames = File.ReadAllText(gamesFile);
            // An empty file is enough, because the provider lists a game only while its executable
            // path exists.
            shooter = Path.Combine(Fixture.NewFolder(), "shooter.exe");
            File.WriteAllText(shooter, "");
            modded = Fixture.InstallGame("ExampleModdedGame", "moddedgame.exe");
            // The provider keeps only lines that have exactly six fields and do not start with #;
            // the last field is the selected profile.
            File.WriteAllLines(gamesFile, new[] {
                shooter + "|Example Shooter|Example Games|1.0|Games|First-person Shooter",
                modded + "|Modded By FXGen|FXGen Games|3.0|Games|Racer" });
            Ui.RegisterPackage("{fxgen}", fxgenFolder);
            Registry.SetValue(FxGenKey, "FXGenExePath", Path.Combine(fxgenFolder, "fxgen"));
            Start();
        }

        void Start()
        {
            form = new rentaTo("softwareConfigurationPanel");
            form.Show();
            panel = form.Controls["softwareConfigurationPanel"];
            list = Ui.Find<ListView>(panel, "gameList");
            // Both games must be listed before a test starts.
            Assert.True(Ui.Pump(() => list.Items.Count == 2));
        }

        /// <summary>Leaves the panel (it stops watching the registry) and closes the control panel.</summary>
        void Close()
        {
            form.onGotoPage("homePagePanel");
            form.Dispose();
        }

        public void Dispose()
        {
            Close();
            foreach (Process p in Process.GetProcessesByName("fxgen"))
                p.Kill();
            File.WriteAllText(gamesFile, savedGames);
            Ui.RemovePackage("{fxgen}");
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\velbeLio\Gaming FXGen", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\velbeLio\Gaming FXGen", false);
            Fixture.Uninstall("ExampleModdedGame");
        }

        ListViewItem Row(string id)
        {
            // Rows are tagged with the lower-cased id, because the provider's Id lower-cases the
            // path.
            return list.Items.Cast<ListViewItem>().Single(i => (string)i.Tag == id.ToLower());
        }

        ComboBox Combo { get { return Ui.Find<ComboBox>(panel, "profileCombo"); } }

        void Choose(string profile)
        {
            // Setting SelectedItem in code raises no SelectionChangeCommitted, so the test raises
            // it by reflection, as a user's choice would.
            Combo.SelectedItem = Combo.Items.Cast<object>().Single(p => p.ToString() == profile);
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Combo, new object[] { EventArgs.Empty });
        }

        Image Lit(string effect)
        {
            // The second dictionary of the panel's effectImages, keyed by effect name; a picture
            // holding that exact image counts as lit.
            return ((System.Collections.Generic.IDictionary<string, Image>[])Ui.Field(panel, "effectImages"))[1][effect];
        }

        [Fact]
        public void AChosenProfileBecomesTheGamesProfileAndIsRemembered()
        {
            Row(shooter).Selected = true;
            // The provider's Disabled profile is not offered in the list.
            Assert.Equal(new[] { "First-person Shooter", "Racer", "Ambient" }, Combo.Items.Cast<object>().Select(p => p.ToString()));

            Choose("Ambient");
            Assert.Equal("Ambient", Row(shooter).SubItems[3].Text);
            // Ambient supports only light, so only the light picture gets the lit image.
            Assert.Same(Lit("light"), Ui.Find<PictureBox>(panel, "lightPicture").Image);
            Assert.NotSame(Lit("fan"), Ui.Find<PictureBox>(panel, "fanPicture").Image);
            // The provider's Save wrote the choice back to the file.
            Assert.Contains("|Ambient", File.ReadAllText(gamesFile));

            // A new form reads the file again.
            Close();
            Start();
            Row(shooter).Selected = true;
            Assert.Equal("Ambient", Combo.Text);
        }

        [Fact]
        public void TheEnableBoxSwitchesBetweenDisabledAndTheLastProfile()
        {
            Row(shooter).Selected = true;
            Choose("Racer");
            CheckBox enable = Ui.Find<CheckBox>(panel, "enableCheckBox");

            // Unticking sets Disabled and locks the list; ticking again restores Racer, the last
            // profile chosen.
            Ui.Click(enable);
            Assert.Equal("Disabled", Row(shooter).SubItems[3].Text);
            Assert.False(Combo.Enabled);
            Ui.Click(enable);
            Assert.Equal("Racer", Row(shooter).SubItems[3].Text);
        }

        [Fact]
        public void AGameBothProvidersReportIsListedOnceAndItsModTakesOver()
        {
            // The later provider's data win; the profiles stay those of FXGen's game.
            ListViewItem row = Row(modded);
            Assert.Equal("ExampleModdedGame", row.Text);
            Assert.Equal("Example Publisher", row.SubItems[1].Text);
            Assert.Equal("Racer", row.SubItems[3].Text);

            // Only one row for the game, even though both providers report it.
            Assert.Single(list.Items.Cast<ListViewItem>(), i => (string)i.Tag == modded);

            // With the mod installed, ticking "Use Mod" hands the effects to the mod.
            Fixture.InstallGame("ExampleEffectsMod", "mod.exe");
            Close();
            Start();
            Row(modded).Selected = true;
            CheckBox mod = Ui.Find<CheckBox>(panel, "enableModCheckBox");
            Assert.True(mod.Visible);
            Assert.False(mod.Checked);
            // Ticking Use Mod sets the game's profile to Disabled, yet rumble, which Racer lacks,
            // shows lit, so the effects come from the mod.
            mod.Checked = true;
            Assert.Equal("Disabled", Row(modded).SubItems[3].Text);
            Assert.Same(Lit("rumble"), Ui.Find<PictureBox>(panel, "rumblePicture").Image);
            Fixture.Uninstall("ExampleEffectsMod");
        }

        [Fact]
        public void ShowingThePanelStartsFXGenAndHidingItWhileDisabledStopsIt()
        {
            // Showing the panel starts exactly one fxgen process from FXGenExePath.
            Assert.True(Ui.Pump(() => Process.GetProcessesByName("fxgen").Length == 1));
            Assert.Contains("Kiss FFT", (string)panel.GetType().GetProperty("CopyrightText").GetValue(panel, null));

            // With Enabled at 0 under the current user's key, leaving by Cancel must stop fxgen.
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\velbeLio\Gaming FXGen", "Enabled", 0);
            Ui.Click(Ui.Find<Button>(panel, "cancelButton"));
            Assert.True(Ui.Pump(() => Process.GetProcessesByName("fxgen").Length == 0), "FXGen still runs");
            // Cancel leaves the panel for home without closing the form.
            Assert.False(form.IsDisposed);
            Assert.True(form.Controls["homePagePanel"].Visible);
        }
    }
}
