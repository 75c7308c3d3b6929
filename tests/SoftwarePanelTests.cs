/*
 * Tests the control panel's software page. Each test starts from two installed games and a media
 * player folder registered in the registry, then waits until the game list shows three rows. The
 * tests cover the grouped and sortable list, the details shown for a selected game, reloading when
 * uninstall keys change, and closing the page. Dispose first leaves the page, which stops its
 * registry monitoring. It then removes every key the tests may have added, including the patched
 * game that only one test installs.
 */
extern alias controlpanel;
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using controlpanel::Zentevik.velbeLio.Incubator.ControlPanel;

namespace velbeLio.Tests
{
    /// <summary>The software panel inside the control panel, with NativeGameDataProvider beside it.</summary>
    public class SoftwarePanelTests : IDisposable
    {
        readonly string native, modded;
        readonly rentaTo form;
        readonly Control panel;
        readonly ListView list;

        public SoftwarePanelTests()
        {
            // The native game gets a free-form version string, which the details label shows
            // exactly as written.
            native = Fixture.InstallGame("ExampleNativeGame", "nativegame.exe", "Version 1.0 beta");
            modded = Fixture.InstallGame("ExampleModdedGame", "moddedgame.exe", "2.0");
            // Registering an existing media player folder adds a third row, "Windows Media Player"
            // from Microsoft, in its own group.
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MediaPlayer", "Installation Directory", Fixture.NewFolder());
            form = new rentaTo("softwareConfigurationPanel");
            form.Show();
            panel = form.Controls["softwareConfigurationPanel"];
            list = Ui.Find<ListView>(panel, "gameList");
            // The list loads through the message loop, so the constructor pumps messages until all
            // three rows are present.
            Assert.True(Ui.Pump(() => list.Items.Count == 3));
        }

        public void Dispose()
        {
            // Leaving the panel stops its registry monitoring.
            form.onGotoPage("homePagePanel");
            form.Dispose();
            foreach (string key in new[] { "ExampleNativeGame", "ExampleModdedGame", "ExamplePatchedGame" })
                Fixture.Uninstall(key);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\MediaPlayer", false);
        }

        string[] Column(int column)
        {
            // Column 0 is the name, 1 the publisher and 2 the date.
            return list.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();
        }

        void ClickColumn(int column)
        {
            // Calls the protected handler by reflection, just as clicking the column header would.
            typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { new ColumnClickEventArgs(column) });
        }

        ListViewItem Select(string id)
        {
            // Each row's Tag holds the game ID, which is the lower-cased program path InstallGame
            // returned.
            ListViewItem item = list.Items.Cast<ListViewItem>().Single(i => (string)i.Tag == id);
            item.Selected = true;
            return item;
        }

        [Fact]
        public void ListsTheInstalledSoftwareInGroupsSortedByTheClickedColumn()
        {
            // The list starts sorted by name, and the date column shows today's date.
            Assert.Equal(new[] { "ExampleModdedGame", "ExampleNativeGame", "Windows Media Player" }, Column(0));
            Assert.Equal(new[] { "Example Publisher", "Example Publisher", "Microsoft" }, Column(1));
            Assert.Equal(DateTime.Now.ToShortDateString(), Column(2)[0]);
            Assert.Equal("gamesGroup", list.Items.Cast<ListViewItem>().Single(i => (string)i.Tag == native).Group.Name);
            Assert.Equal("mediaPlayersGroup", list.Items.Cast<ListViewItem>().Single(i => i.Text == "Windows Media Player").Group.Name);

            ClickColumn(0);
            // Clicking the name column, which the list is already sorted by, reverses the order.
            Assert.Equal(new[] { "Windows Media Player", "ExampleNativeGame", "ExampleModdedGame" }, Column(0));
            ClickColumn(1);
            // Sorting by publisher puts both Example Publisher rows before Microsoft. A second
            // click reverses every row, including the two rows that tie.
            Assert.Equal(new[] { "ExampleModdedGame", "ExampleNativeGame", "Windows Media Player" }, Column(0));
            ClickColumn(1);
            Assert.Equal(new[] { "Windows Media Player", "ExampleNativeGame", "ExampleModdedGame" }, Column(0));
        }

        [Fact]
        public void SelectingANativeGameShowsItsDetailsWithAllEffectsLit()
        {
            Select(native);

            Assert.Equal("ExampleNativeGame", Ui.Find<Label>(panel, "gameTitleLabel").Text);
            Assert.Equal("Example Publisher", Ui.Find<Label>(panel, "gamePublisher").Text);
            Assert.Equal("Version 1.0 beta", Ui.Find<Label>(panel, "gameVersion").Text);
            Assert.True(Ui.Find<Label>(panel, "labelEmbedded").Visible);
            Assert.False(Ui.Find<LinkLabel>(panel, "linkLabel").Visible);
            // effectImages holds one dictionary of images per state; the test expects all three
            // effect pictures to show entries from index 1.
            var lit = ((System.Collections.Generic.IDictionary<string, Image>[])Ui.Field(panel, "effectImages"))[1];
            Assert.Same(lit["light"], Ui.Find<PictureBox>(panel, "lightPicture").Image);
            Assert.Same(lit["fan"], Ui.Find<PictureBox>(panel, "fanPicture").Image);
            Assert.Same(lit["rumble"], Ui.Find<PictureBox>(panel, "rumblePicture").Image);
        }

        [Fact]
        public void AGameWithoutItsModShowsTheUpdateLink()
        {
            Select(modded);

            LinkLabel link = Ui.Find<LinkLabel>(panel, "linkLabel");
            Assert.True(link.Visible);
            // For the modded game, the update link replaces the embedded-effects label.
            Assert.Equal("Install the effects mod to get light, fan and rumble effects.", link.Text);
            Assert.False(Ui.Find<Label>(panel, "labelEmbedded").Visible);
        }

        [Fact]
        public void AddingOrRemovingAnUninstallKeyReloadsTheList()
        {
            Fixture.InstallGame("ExamplePatchedGame", "patchedgame.exe", "1.1");
            // A key added in this process must make the list reload within Pump's timeout.
            Assert.True(Ui.Pump(() => list.Items.Count == 4));
            // The delete runs in another process, so the list must also follow changes made
            // outside this process.
            Fixture.RunInOtherProcess("Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@\"" + Fixture.UninstallRoot + "ExampleModdedGame\");");
            Assert.True(Ui.Pump(() => list.Items.Count == 3));
            Assert.DoesNotContain(modded, list.Items.Cast<ListViewItem>().Select(i => (string)i.Tag));
        }

        [Fact]
        public void CloseAndEscapeHideThePanelAndReturnHome()
        {
            Ui.Find<Button>(panel, "cancelButton").PerformClick();
            Assert.False(panel.Visible);
            // The cancel button hides the page and shows the home page.
            Assert.True(form.Controls["homePagePanel"].Visible);

            form.onGotoPage("softwareConfigurationPanel");
            // 0x100 is WM_KEYDOWN; the Escape message is passed straight to the panel's protected
            // ProcessCmdKey.
            var escape = Message.Create(list.Handle, 0x100, (IntPtr)Keys.Escape, IntPtr.Zero);
            object[] args = { escape, Keys.Escape };
            // ProcessCmdKey returns false, yet the panel is still expected to be hidden and the
            // home page shown.
            Assert.False((bool)panel.GetType().GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, args));
            Assert.False(panel.Visible);
            Assert.True(form.Controls["homePagePanel"].Visible);
        }
    }
}
