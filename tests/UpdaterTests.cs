using System;
using System.IO;
using System.Linq;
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
        const string ControlPanel = "{93F00A69-865C-4FEE-AB52-EF2312A28252}";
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
        /// Makes this process read again what a setup (another process) wrote: Mono keeps a key's
        /// values cached per process.
        /// </summary>
        static void ForgetCachedKey(string id)
        {
            string folder = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "LocalMachine", Program.InstalledPackagesKey.Replace('\\', '/').ToLower(), id.ToLower());
            typeof(RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler").GetMethod("Drop", new[] { typeof(string) }).Invoke(null, new object[] { folder });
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
            return manager.GetUiPackageList().Select(p => p.PackageID + (p.IsSelected ? "+" : "")).ToArray();
        }

        [Fact]
        public void OffersNewPackagesWhoseRequirementsAreMetTickingTheAdvisedOnes()
        {
            Assert.Equal(new[] { "ExampleFxBase+", "ExampleBrokenPackage" }, Offered(Start()));

            Fixture.InstallGame("ExampleModdedGame", "moddedgame.exe");
            Register("ExampleFxBase", "1.0");
            Assert.Equal(new[] { "ExampleFxPack", "ExampleEffectsMod", "ExampleBrokenPackage" }, Offered(Start()));

            Registry.LocalMachine.DeleteSubKeyTree(Program.InstalledPackagesKey + "\\" + ControlPanel);
            Assert.Equal(new[] { ControlPanel + "+" }, Offered(Start()));
            Register(ControlPanel, "0.9");
            Assert.Equal(new[] { ControlPanel + "+" }, Offered(Start()));
        }

        [Fact]
        public void CheckedPackagesStartTickedAndInstallNeedsATick()
        {
            UpdaterUIManager manager = Start("/checkedPackages", "ExampleBrokenPackage");
            Assert.Equal(new[] { "ExampleFxBase+", "ExampleBrokenPackage+" }, Offered(manager));

            int changes = 0;
            manager.OnStateChanged += () => changes++;
            manager.UpdateItem("ExampleFxBase", "1.0", false);
            manager.UpdateItem("ExampleBrokenPackage", "1.0", false);
            Assert.Equal(2, changes);
            Assert.False(manager.CanInstall);
            manager.UpdateItem("ExampleBrokenPackage", "1.0", true);
            Assert.True(manager.CanInstall);
        }

        [Fact]
        public void ClosingRecordsTheUntickedPackagesAsRefused()
        {
            UpdaterUIManager manager = Start();
            manager.UpdateItem("ExampleFxBase", "1.0", false);
            Assert.True(manager.CanClose);
            manager.Close();

            Assert.Equal(new[] { "ExampleFxBase", "ExampleBrokenPackage" }, Offered(Start()));
        }

        /// <summary>Installs through the updater's window, answering each licence.</summary>
        string[] Install(UpdaterUIManager manager, DialogResult licenceAnswer)
        {
            using (var form = new UpdaterForm(manager))
            {
                form.Show();
                string[] result = null;
                manager.OnInstallDone += (error, message) => result = new[] { error.ToString(), message };
                var dialogs = Ui.CloseDialogs(() =>
                {
                    Ui.Find<Button>(form, "installButton").PerformClick();
                    Assert.True(Ui.Pump(() => result != null, 30000));
                    Assert.True(Ui.Pump(() => form.Enabled && Ui.Find<Button>(form, "closeButton").Enabled), "the window stays disabled");
                }, licenceAnswer);
                Assert.Contains(dialogs, d => d.Contains("Example licence of the stand-in update server"));
                return result;
            }
        }

        [Fact]
        public void InstallRunsTheSetupsOfTheAcceptedPackages()
        {
            Assert.Equal(new[] { "EulasNotAccepted", null }, Install(Start(), DialogResult.Cancel));
            Assert.Null(Registry.LocalMachine.OpenSubKey(Program.InstalledPackagesKey + "\\ExampleFxBase"));

            Assert.Equal(new[] { "None", null }, Install(Start(), DialogResult.OK));
            ForgetCachedKey("ExampleFxBase");
            Assert.Equal("1.0", Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + Program.InstalledPackagesKey + @"\ExampleFxBase", "Version", null));
            Assert.Equal(new[] { "ExampleFxPack", "ExampleBrokenPackage" }, Offered(Start()));

            Assert.Equal("InstallFailed", Install(Start("/checkedPackages", "ExampleBrokenPackage"), DialogResult.OK)[0]);
        }
    }
}
