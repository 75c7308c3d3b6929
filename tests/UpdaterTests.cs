/*
 * Tests the updater as Program.CreateManager builds it from command-line arguments, a package list
 * and a downloads folder. The package list is either the packages.xml file beside the test
 * assembly or the same folder served over local HTTP. Each test starts with the control panel
 * package registered at version 1.0. Dispose removes the installed and refused package keys and
 * the modded game's uninstall entry. Offered turns the manager's list into IDs marked with "+"
 * when ticked. Install drives the updater window, answers licence dialogs and waits for
 * OnInstallDone. InstalledVersion reads versions that setups write from other processes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using brileZa;
using Microsoft.Win32;
using syroVan;
using velbeLioUpdater;
using Xunit;

namespace velbeLio.Tests
{
    /// <summary>The updater as its Main joins it, on the stand-in update server's package list.</summary>
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// The control panel's package ID; while it is missing or at 0.9, only it is offered.
        /// </summary>
        const string ControlPanel = "{93F00A69-865C-4FEE-AB52-EF2312A28252}";
        /// <summary>
        /// Built from a local path, so this is a file URI that needs no server.
        /// </summary>
        readonly Uri packageList = new Uri(Path.Combine(Path.GetDirectoryName(typeof(Fixture).Assembly.Location), "UpdateServer", "packages.xml"));
        readonly string downloads = Fixture.NewFolder();

        public UpdaterTests()
        {
            Register(ControlPanel, "1.0");
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(Program.InstalledPackagesKey, false);
            Registry.CurrentUser.DeleteSubKeyTree(Program.RefusedPackagesKey, false);
            Fixture.Uninstall("ExampleModdedGame");
        }

        /// <summary>
        /// The version a setup (another process) registered for a package; Mono's cached key is
        /// dropped first, as Mono keeps a key's values cached per process.
        /// </summary>
        static object InstalledVersion(string id)
        {
            // Drops Mono's cached copy of the key, found by the folder KeyFolder gives, so the
            // next read sees what a setup process wrote.
            typeof(RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler").GetMethod("Drop", new[] { typeof(string) }).Invoke(null, new object[] { KeyFolder(id) });
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + Program.InstalledPackagesKey + "\\" + id, "Version", null);
        }

        /// <summary>The folder in which Mono keeps a package's key.</summary>
        static string KeyFolder(string id)
        {
            // For an ID such as "ExampleFxBase", this is MONO_REGISTRY_PATH/LocalMachine/ followed
            // by the installed-packages key, lower-cased with slashes, and then "examplefxbase".
            return Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "LocalMachine", Program.InstalledPackagesKey.Replace('\\', '/').ToLower(), id.ToLower());
        }

        static void Register(string id, string version)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Program.InstalledPackagesKey + "\\" + id))
                key.SetValue("Version", version);
        }

        UpdaterUIManager Start(params string[] args)
        {
            return Program.CreateManager(args, packageList, downloads);
        }

        static string[] Offered(UpdaterUIManager manager)
        {
            // Ticked packages end in "+", as in "ExampleFxBase+".
            return manager.GetUiPackageList().Select(p => p.PackageID + (p.IsSelected ? "+" : "")).ToArray();
        }

        [Fact]
        public void OffersNewPackagesWhoseRequirementsAreMetTickingTheAdvisedOnes()
        {
            // With only the control panel installed, the base is offered ticked, and the pack and
            // broken package unticked.
            Assert.Equal(new[] { "ExampleFxBase+", "ExampleFxPack", "ExampleBrokenPackage" }, Offered(Start()));

            Fixture.InstallGame("ExampleModdedGame", "moddedgame.exe");
            Register("ExampleFxBase", "1.0");
            // Once the base is registered it is no longer offered. With the modded game installed,
            // the effects mod appears as well.
            Assert.Equal(new[] { "ExampleFxPack", "ExampleEffectsMod", "ExampleBrokenPackage" }, Offered(Start()));

            Registry.LocalMachine.DeleteSubKeyTree(Program.InstalledPackagesKey + "\\" + ControlPanel);
            // Without a usable control panel entry, every other package is held back and the
            // control panel alone is offered, ticked.
            Assert.Equal(new[] { ControlPanel + "+" }, Offered(Start()));
            Register(ControlPanel, "0.9");
            Assert.Equal(new[] { ControlPanel + "+" }, Offered(Start()));
        }

        [Fact]
        public void CheckedPackagesStartTickedTicksFollowRequirementsAndInstallNeedsATick()
        {
            // A package named after /checkedPackages starts ticked, in addition to the advised
            // base.
            UpdaterUIManager manager = Start("/checkedPackages", "ExampleBrokenPackage");
            Assert.Equal(new[] { "ExampleFxBase+", "ExampleFxPack", "ExampleBrokenPackage+" }, Offered(manager));

            int changes = 0;
            manager.OnStateChanged += () => changes++;
            manager.UpdateItem("ExampleFxBase", "1.0", false);
            manager.UpdateItem("ExampleBrokenPackage", "1.0", false);
            // Each untick raises OnStateChanged once, and with nothing ticked, installing is not
            // allowed.
            Assert.Equal(2, changes);
            Assert.False(manager.CanInstall);
            manager.UpdateItem("ExampleFxPack", "2.0", true);
            // Ticking the pack also ticks the base it requires.
            Assert.Equal(new[] { "ExampleFxBase+", "ExampleFxPack+", "ExampleBrokenPackage" }, Offered(manager));
            manager.UpdateItem("ExampleFxBase", "1.0", false);
            // Unticking the base also unticks the pack that depends on it.
            Assert.Equal(new[] { "ExampleFxBase", "ExampleFxPack", "ExampleBrokenPackage" }, Offered(manager));
            manager.UpdateItem("ExampleBrokenPackage", "1.0", true);
            Assert.True(manager.CanInstall);
        }

        [Fact]
        public void ClosingRecordsTheUntickedPackagesAsRefused()
        {
            UpdaterUIManager manager = Start();
            manager.UpdateItem("ExampleFxBase", "1.0", false);
            Assert.True(manager.CanClose);
            // Closing records each unticked package as refused under the current user. A new
            // manager then offers all three packages unticked, so the base is no longer advised.
            manager.Close();

            Assert.Equal(new[] { "ExampleFxBase", "ExampleFxPack", "ExampleBrokenPackage" }, Offered(Start()));
        }

        /// <summary>
        /// Installs through the updater's window, answering each licence; closeWhileDownloading
        /// closes the progress dialog as the window manager does once a setup is downloading.
        /// </summary>
        string[] Install(UpdaterUIManager manager, DialogResult licenceAnswer, bool closeWhileDownloading = false)
        {
            using (var form = new UpdaterForm(manager))
            {
                form.Show();
                string[] result = null;
                // The handler stores the error name and message; result stays null until the
                // install ends.
                manager.OnInstallDone += (error, message) => result = new[] { error.ToString(), message };
                var dialogs = Ui.CloseDialogs(() =>
                {
                    // The install runs in the progress dialog's modal loop, where only timers act.
                    var closer = new System.Windows.Forms.Timer { Interval = 50, Enabled = closeWhileDownloading };
                    closer.Tick += (s, e) => closer.Enabled = !CloseProgressDialogIfDownloading();
                    // PerformClick returns only after the progress dialog's modal loop ends, so
                    // the timer is disposed once the install has finished or stopped.
                    Ui.Find<Button>(form, "installButton").PerformClick();
                    closer.Dispose();
                    Assert.True(Ui.Pump(() => result != null, 30000));
                    // After the install, the window must become enabled again, with its close
                    // button usable.
                    Assert.True(Ui.Pump(() => form.Enabled && Ui.Find<Button>(form, "closeButton").Enabled), "the window stays disabled");
                }, licenceAnswer);
                // Every licence dialog's text is collected, and the server's licence must be among
                // them.
                Assert.Contains(dialogs, d => d.Contains("Example licence of the stand-in update server"));
                return result;
            }
        }

        /// <summary>Delivers to a downloading progress dialog what Mono's X11 driver makes of a WM_DELETE_WINDOW.</summary>
        static bool CloseProgressDialogIfDownloading()
        {
            // The dialog counts as downloading only while its status label reads "Downloading 1 of
            // 1"; otherwise the method returns false and the timer tries again.
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is ProgressDialog && f.Visible && Ui.Find<Label>(f, "statusLabel").Text == "Downloading 1 of 1");
            if (dialog == null)
                return false;
            // WM_SYSCOMMAND with SC_CLOSE is passed straight to the dialog's WndProc.
            Message close = Message.Create(dialog.Handle, 0x0112 /* WM_SYSCOMMAND */, (IntPtr)0xF060 /* SC_CLOSE */, IntPtr.Zero);
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { close });
            return true;
        }

        /// <summary>
        /// Serves the stand-in update server's folder over HTTP on this machine; a setup is sent a
        /// byte at a time, so that its download is still running when the test acts (Mono's cancel
        /// waits for the next byte).
        /// </summary>
        HttpListener ServeSlowly(out Uri list)
        {
            // Port 0 lets the system pick a free port; the port is read, the listener released and
            // the port reused for HTTP.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            list = new Uri("http://localhost:" + ((IPEndPoint)free.LocalEndpoint).Port + "/packages.xml");
            free.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(new Uri(list, "/").AbsoluteUri);
            listener.Start();
            string folder = Path.GetDirectoryName(packageList.LocalPath);
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // Only the file name of the request path is used, and it is read from the
                        // package list's folder.
                        byte[] data = File.ReadAllBytes(Path.Combine(folder, Path.GetFileName(context.Request.Url.LocalPath)));
                        bool setup = context.Request.Url.LocalPath.EndsWith(".exe");
                        // A setup is sent one byte every 20 ms, so a 4000-byte setup takes about
                        // 80 seconds; other files go in one write. An empty file skips the loop.
                        int step = setup ? 1 : data.Length;
                        context.Response.ContentLength64 = data.Length;
                        for (int sent = 0; sent < data.Length; sent += step)
                        {
                            context.Response.OutputStream.Write(data, sent, step);
                            Thread.Sleep(setup ? 20 : 0);
                        }
                        context.Response.Close();
                    }
                }
                catch (Exception) { } // the listener was stopped
            }) { IsBackground = true }.Start();
            return listener;
        }

        [Fact]
        public void AFailedDownloadEndsACommitThatHasNoDownloadCallback()
        {
            var committer = new PackageListCommitter(new PackageInstaller(), new FileDownloader(downloads));
            var package = new AvailablePackage("ExampleFxBase", "1.0") { SetupURL = new Uri(Path.Combine(downloads, "missing", "setup.exe")) };
            string error = null;
            committer.CommitPackages(new System.Collections.Generic.List<AvailablePackage> { package }, e => error = e);
            Assert.True(Ui.Pump(() => error != null), "the commit-done callback was not called");
        }

        [Fact]
        public void ClosingTheProgressDialogCancelsTheDownload()
        {
            Uri list;
            using (HttpListener server = ServeSlowly(out list))
            {
                UpdaterUIManager manager = Program.CreateManager(new string[0], list, downloads);
                // The licence is accepted, then the progress dialog is closed mid-download; the
                // install reports a cancelled download, and the manager can close afterwards.
                Assert.Equal(new[] { "DownloadFailed", "The download was cancelled." }, Install(manager, DialogResult.OK, true));
                Assert.True(manager.CanClose);
            }
            // The cancelled install registered nothing.
            Assert.Null(Registry.LocalMachine.OpenSubKey(Program.InstalledPackagesKey + "\\ExampleFxBase"));
        }

        [Fact]
        public void InstallLeavesARequirementInstalledAtANewerVersion()
        {
            // The base is already at 1.5, newer than the 1.0 on offer; installing the pack must
            // leave it at 1.5.
            Register("ExampleFxBase", "1.5");
            UpdaterUIManager manager = Start();
            manager.UpdateItem("ExampleFxPack", "2.0", true);
            Assert.Equal(new[] { "None", null }, Install(manager, DialogResult.OK));
            Assert.Equal("1.5", InstalledVersion("ExampleFxBase"));
            Assert.Equal("2.0", InstalledVersion("ExampleFxPack"));
        }

        [Fact]
        public void InstallRunsTheSetupsOfTheAcceptedPackages()
        {
            // Refusing the licence stops the install before anything is registered.
            Assert.Equal(new[] { "EulasNotAccepted", null }, Install(Start(), DialogResult.Cancel));
            Assert.Null(Registry.LocalMachine.OpenSubKey(Program.InstalledPackagesKey + "\\ExampleFxBase"));

            UpdaterUIManager both = Start();
            both.UpdateItem("ExampleFxPack", "2.0", true);
            Assert.Equal(new[] { "None", null }, Install(both, DialogResult.OK));
            Assert.Equal("1.0", InstalledVersion("ExampleFxBase"));
            Assert.Equal("2.0", InstalledVersion("ExampleFxPack"));
            // Each setup writes its key's values.xml, so their write times show the order the
            // setups ran in.
            Assert.True(File.GetLastWriteTimeUtc(Path.Combine(KeyFolder("ExampleFxBase"), "values.xml")) < File.GetLastWriteTimeUtc(Path.Combine(KeyFolder("ExampleFxPack"), "values.xml")),
                "the base's setup runs before the pack's");
            // After both packages are installed, only the broken package is still offered.
            Assert.Equal(new[] { "ExampleBrokenPackage" }, Offered(Start()));

            // The broken package's setup fails, and the install reports InstallFailed.
            Assert.Equal("InstallFailed", Install(Start("/checkedPackages", "ExampleBrokenPackage"), DialogResult.OK)[0]);
        }
    }
}
