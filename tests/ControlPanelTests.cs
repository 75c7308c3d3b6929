/*
 * Drives the control panel form, rentaTo, built in-process through the controlpanel alias, plus
 * two tests that launch it as separate processes through the launcher beside the test assembly.
 * xUnit makes a new instance for each test. So before every test the constructor registers three
 * test plug-in folders and resets the plug-in's static close flag. Dispose removes those packages
 * and the two that the install test's setup programs add. Helpers take the one visible top-level
 * control as the current page, and list only the command links whose names contain TestPanel.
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
    public class ControlPanelTests : IDisposable
    {
        public ControlPanelTests()
        {
            // The first test expects links only from the SignedTestPanel assembly, so the Unsigned
            // and Foreign folders must yield no link whose name contains TestPanel.
            Ui.RegisterPackage("{signed}", Ui.PluginFolder("Signed"));
            Ui.RegisterPackage("{unsigned}", Ui.PluginFolder("Unsigned"));
            Ui.RegisterPackage("{foreign}", Ui.PluginFolder("Foreign"));
            // The flag is static and the bounds test sets it to false midway, so each test starts
            // by setting it back to true.
            AllowClose(true);
        }

        /// <summary>What the test plug-in's panels answer to CanClose.</summary>
        static void AllowClose(bool allow)
        {
            // Searched among loaded assemblies: until a form has loaded the plug-in it is absent,
            // and its field still holds its initial true. SetValue with a null target sets a
            // static field.
            Assembly plugin = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "SignedTestPanel");
            if (plugin != null)
                plugin.GetType("ExamplePanel.ExamplePanel").GetField("AllowClose").SetValue(null, allow);
        }

        /// <summary>
        /// A null panel id starts on the home page, as the first test expects.
        /// </summary>
        static rentaTo Start(string panelId)
        {
            var form = new rentaTo(panelId);
            form.Show();
            return form;
        }

        public void Dispose()
        {
            // ExampleFxBase and ExampleFxPack are the ids that the install test's setup programs
            // register; they are removed here too in case that test stops midway.
            foreach (string id in new[] { "{signed}", "{unsigned}", "{foreign}", "ExampleFxBase", "ExampleFxPack" })
                Ui.RemovePackage(id);
        }

        static Control VisiblePanel(rentaTo form)
        {
            // Single throws unless exactly one top-level control is visible, so each use also
            // checks that only one page shows.
            return form.Controls.Cast<Control>().Single(c => c.Visible);
        }

        static string[] TestLinks(rentaTo form)
        {
            return Ui.Find<FlowLayoutPanel>(form, "commandLinkPanel").Controls.Cast<Control>()
                .Select(c => c.Name).Where(n => n.Contains("TestPanel")).ToArray();
        }

        [Fact]
        public void StartShowsHomeWithALinkPerSignedPanelInOrder()
        {
            using (var form = Start(null))
            {
                Assert.Equal("homePagePanel", VisiblePanel(form).Name);
                // The plug-in returns B, A, Z with levels 1, 1 and 0; the links must come out as
                // Z, A, B.
                Assert.Equal(new[] { "SignedTestPanel.Z", "SignedTestPanel.A", "SignedTestPanel.B" }, TestLinks(form));
                // Find searches all children and may also return the panel of the same name, so
                // the Button filter picks the link.
                Assert.IsType<controlpanel::Zentevik.velbeLio.Incubator.ControlPanel.Panels.HomePagePanel.CommandLink>(
                    form.Controls.Find("SignedTestPanel.A", true).Single(c => c is Button));
            }
        }

        [Fact]
        public void StartWithPanelIdShowsItAndAnUnknownIdShowsTheErrorThenHome()
        {
            using (var form = Start("SignedTestPanel.A"))
            {
                Control panel = VisiblePanel(form);
                Assert.Equal("SignedTestPanel.A", panel.Name);
                // Hiding the page is how a page leaves; the form must then show home.
                panel.Visible = false;
                // The home page's own window must lie inside the form's, not only be Visible.
                Control home = VisiblePanel(form);
                Assert.Equal("homePagePanel", home.Name);
                // Both sides are screen points: on the left, the home control's Location mapped
                // through the form's client area; on the right, the home window's own origin.
                Assert.Equal(form.PointToScreen(home.Location), home.PointToScreen(Point.Empty));
            }

            rentaTo unknown = null;
            // unknown is assigned inside the lambda, so it holds the form once the single error
            // dialog has been closed; it is disposed by hand because no using can take it.
            var dialogs = Ui.CloseDialogs(() => unknown = Start("nosuchPanel"));
            Assert.Contains("The panel \"nosuchPanel\" could not be shown.", Assert.Single(dialogs));
            Assert.Equal("homePagePanel", VisiblePanel(unknown).Name);
            unknown.Dispose();
        }

        [Fact]
        public void LinksOpenPanelsAndHiddenPanelsReturnHome()
        {
            using (var form = Start(null))
            {
                ((Button)form.Controls.Find("SignedTestPanel.B", true).Single(c => c is Button)).PerformClick();
                Control panel = VisiblePanel(form);
                Assert.Equal("SignedTestPanel.B", panel.Name);
                // Hiding a page opened by a link also returns home.
                panel.Visible = false;
                Assert.Equal("homePagePanel", VisiblePanel(form).Name);

                Ui.Click(Ui.Find<LinkLabel>(form, "preferenceLabel"));
                Assert.Equal("preferencesPanel", VisiblePanel(form).Name);
                var iconCheckBox = Ui.Find<CheckBox>(form, "notificationIconCheckBox");
                // With no stored value the box shows as checked; the test deletes the key at its
                // end.
                Assert.True(iconCheckBox.Checked);
                Ui.Click(iconCheckBox);
                // The click writes a DWORD 0; Registry.GetValue returns it boxed, and Assert.Equal
                // compares it with 0 by value.
                Assert.Equal(0, Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\velbeLio\Updater", "AlwaysShowNotificationIcon", null));
                Ui.Click(Ui.Find<LinkLabel>(form, "homeLink"));
                Assert.Equal("homePagePanel", VisiblePanel(form).Name);
                // Deleting the key restores the default for later tests; the daemon tests expect
                // the tray icon to show at start.
                Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\velbeLio\Updater");
            }
        }

        [Fact]
        public void AboutCommandShowsProductVersionAndCopyrights()
        {
            using (var form = Start(null))
            {
                // Builds the message the system menu sends for the About item and passes it to the
                // protected WndProc by reflection.
                var about = Message.Create(form.Handle, rentaTo.WM_SYSCOMMAND, (IntPtr)rentaTo.IDM_ABOUT, IntPtr.Zero);
                MethodInfo wndProc = typeof(rentaTo).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);

                string text = Assert.Single(Ui.CloseDialogs(() => wndProc.Invoke(form, new object[] { about })));

                Assert.Contains("velbeLio Control Panel", text);
                Assert.Contains("Version 1.0.0", text);
                Assert.Contains("Copyright © Zentevik", text);
                Assert.Contains("Copyright SignedTestPanel.Z", text);
            }
        }

        [Fact]
        public void BoundsAreStoredOnCloseAndRestoredOnScreenUnlessAPanelRefuses()
        {
            var form = Start(null);
            form.DesktopBounds = new Rectangle(10, 20, 600, 600);
            form.Close();
            // Closing stores DesktopBounds as x,y,width,height text.
            Assert.Equal("10,20,600,600", Registry.GetValue(@"HKEY_CURRENT_USER\Software\velbeLio\ControlPanel", "FormLocation", null));

            // A stored position far off screen. On start the form must keep its 600 by 600 size
            // but sit in the bottom-right corner of the primary working area. For a 1920 by 1040
            // area at 0,0, the bounds become 1320,440,600,600.
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\velbeLio\ControlPanel", "FormLocation", "5000,4000,600,600");
            form = Start("SignedTestPanel.A");
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            Assert.Equal(new Rectangle(screen.Right - 600, screen.Bottom - 600, 600, 600), form.DesktopBounds);

            AllowClose(false);
            // With CanClose false the close is refused: the form stays alive, and the stored
            // bounds keep the old off-screen text rather than the corrected position.
            form.Close();
            Assert.False(form.IsDisposed);
            Assert.Equal("5000,4000,600,600", Registry.GetValue(@"HKEY_CURRENT_USER\Software\velbeLio\ControlPanel", "FormLocation", null));
            AllowClose(true);
            form.Close();
            // Closing a form shown with Show disposes it.
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void InstallingAndRemovingAPackageReloadsThePanels()
        {
            // With the plug-in's package unregistered, the form starts with no test links.
            Ui.RemovePackage("{signed}");
            using (var form = Start(null))
            {
                Assert.Empty(TestLinks(form));

                // Other processes make each change: the update server's setups, Mono's csharp shell.
                foreach (string package in new[] { "ExampleFxBase_1.0", "ExampleFxPack_2.0" })
                {
                    // The setup program reads the id and version from its file name;
                    // ExampleFxBase_1.0.exe registers package ExampleFxBase at version 1.0.
                    string setup = Path.Combine(Path.GetDirectoryName(typeof(Fixture).Assembly.Location), "UpdateServer", package + ".exe");
                    // The /DIR= argument makes the setup record the Signed folder as InstallDir
                    // under the HKLM InstalledPackages key, so the plug-in found there yields its
                    // three links.
                    using (Process p = Process.Start(new ProcessStartInfo("mono", "\"" + setup + "\" \"/DIR=" + Ui.PluginFolder("Signed") + "\"") { UseShellExecute = false }))
                        p.WaitForExit();
                    Assert.True(Ui.Pump(() => TestLinks(form).Length == 3), package + " installed");
                    // The key name is the id before the underscore; deleting it from another
                    // process must make the running form drop the links.
                    Fixture.RunInOtherProcess("Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@\"" + Ui.InstalledPackages + package.Split('_')[0] + "\");");
                    Assert.True(Ui.Pump(() => TestLinks(form).Length == 0), package + " removed");
                }
            }
        }

        [Fact]
        public void ASecondStartOpensNoSecondWindow()
        {
            string start = Path.Combine(Path.GetDirectoryName(typeof(Fixture).Assembly.Location), "rentaTo");
            using (Process first = Process.Start(new ProcessStartInfo(start) { UseShellExecute = false }))
            {
                try
                {
                    // WaitForExit(8000) returning false means the first instance is still running
                    // after 8 seconds.
                    Assert.False(first.WaitForExit(8000));
                    using (Process second = Process.Start(new ProcessStartInfo(start) { UseShellExecute = false }))
                        Assert.True(second.WaitForExit(30000));
                    Assert.False(first.HasExited);
                }
                finally
                {
                    // Killed in finally so that a failed assertion leaves no window behind.
                    first.Kill();
                }
            }
        }

        [Fact]
        public void TheControlPanelStartsWhileTheUpdaterItStartedIsOpen()
        {
            // The home page starts the updater with Process.Start; Mono runs a managed program
            // through its own executable, which for the control panel is the launcher bin/rentaTo.
            string folder = Path.GetDirectoryName(typeof(Fixture).Assembly.Location);
            string start = Path.Combine(folder, "rentaTo");
            // The launcher, given the updater executable as argument, runs the updater.
            using (Process updater = Process.Start(new ProcessStartInfo(start, Path.Combine(folder, "velbeLioUpdater.exe")) { UseShellExecute = false }))
            {
                try
                {
                    Assert.False(updater.WaitForExit(8000));
                    using (Process controlPanel = Process.Start(new ProcessStartInfo(start) { UseShellExecute = false }))
                    {
                        Assert.False(controlPanel.WaitForExit(8000), "the updater counted as a running control panel");
                        controlPanel.Kill();
                    }
                }
                finally
                {
                    updater.Kill();
                }
            }
        }

        [Fact]
        public void HelpLinkAndF1TellWhenTheHelpFileIsMissing()
        {
            using (var form = Start(null))
            {
                Control home = form.Controls["homePagePanel"];
                var dialogs = Ui.CloseDialogs(() => Ui.Click(Ui.Find<LinkLabel>(home, "helpLabel")));
                // With no help file, the link shows one dialog naming the file.
                Assert.Contains("velbeLio_UserGuide.chm", Assert.Single(dialogs));

                // F1 reaches OnHelpRequested; it is protected, so reflection calls it on the home
                // control.
                MethodInfo onHelp = typeof(Control).GetMethod("OnHelpRequested", BindingFlags.NonPublic | BindingFlags.Instance);
                dialogs = Ui.CloseDialogs(() => onHelp.Invoke(home, new object[] { new HelpEventArgs(Point.Empty) }));
                // Replace lets either wording pass: a message starting "An error occurred when
                // trying to find" becomes one starting "could not".
                Assert.Contains("could not", Assert.Single(dialogs).Replace("An error occurred when trying to find", "could not"));
            }
        }
    }
}
