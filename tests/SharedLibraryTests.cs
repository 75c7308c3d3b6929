/*
 * Shared registry and file helpers for the tests, followed by tests of the libraries the control
 * panel and updater use: the package path finder, the registry monitor, the native game provider
 * and scanner, the FXGen settings and TemporaryPath. Most tests create registry keys under
 * HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER and remove them at the end, so a failing test can leave
 * its keys behind. Tests that share this registry must not overlap, so the assembly attribute
 * turns parallel test runs off. InstallGame returns a program's path in lower case, and the game
 * tests compare that path with the IDs the provider and scanner report.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using NativeGameDataProvider;
using Xunit;
using Zentevik.velbeLio.Incubator.Utils;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace velbeLio.Tests
{
    /// <summary>Registry and file helpers for the tests; the registry is the test run's own.</summary>
    public static class Fixture
    {
        /// <summary>
        /// The trailing backslash lets a key name be appended directly, as in UninstallRoot +
        /// "ExampleNativeGame".
        /// </summary>
        public const string UninstallRoot = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        public static string NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call returns a new,
            // empty folder under the temporary path; nothing here deletes it.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Installs a program: an uninstall key whose InstallLocation holds exeName.</summary>
        public static string InstallGame(string keyName, string exeName, string displayVersion = null)
        {
            string folder = NewFolder();
            // An empty file is enough, because the scanner only needs the program to exist at the
            // install location.
            File.WriteAllText(Path.Combine(folder, exeName), "");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallRoot + keyName))
            {
                // The display name equals the key name, and the publisher is the text the software
                // panel tests expect in their publisher column.
                key.SetValue("DisplayName", keyName);
                key.SetValue("Publisher", "Example Publisher");
                key.SetValue("InstallLocation", folder);
                // DisplayVersion is written only when one is given, so callers can test both a
                // missing version and a set version.
                if (displayVersion != null)
                    key.SetValue("DisplayVersion", displayVersion);
            }
            // Returns the program path in lower case, for example "/tmp/<32 hex
            // digits>/nativegame.exe". This is the form game IDs take in the provider and scanner
            // tests.
            return Path.Combine(folder, exeName).ToLower();
        }

        public static void Uninstall(string keyName)
        {
            // Passing false makes a missing key a no-op, so tests call this both to clean up after
            // themselves and to clear keys left by an earlier run.
            Registry.LocalMachine.DeleteSubKeyTree(UninstallRoot + keyName, false);
        }

        /// <summary>Runs C# statements in another Mono process (Mono's csharp shell).</summary>
        public static void RunInOtherProcess(string statements)
        {
            // The statements are wrapped in single quotes, so they must contain none of their own.
            // The test fails unless the other process exits with code 0.
            using (Process p = Process.Start(new ProcessStartInfo("csharp", "-e '" + statements + "'") { UseShellExecute = false }))
            {
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }
    }

    public class PackagesPathFinderTests
    {
        [Fact]
        public void ReadsInstallDirOfEachPackageAndAddsOwnFolderOnce()
        {
            string key = velbeLioPackagesPathFinder.DefaultInstalledPackagesKeyname;
            // The {nodir} key has no InstallDir value, and the expected result shows it is skipped
            // rather than added as an empty path.
            Registry.LocalMachine.CreateSubKey(key + @"\{machine}").SetValue("InstallDir", "/opt/machine");
            Registry.CurrentUser.CreateSubKey(key + @"\{user}").SetValue("InstallDir", "/opt/user");
            Registry.CurrentUser.CreateSubKey(key + @"\{nodir}");
            var paths = new List<string>();

            // Paths are appended in call order, so machine entries come before user entries; the
            // default value name reads the same InstallDir values as the explicit name does.
            velbeLioPackagesPathFinder.AddInstalledPackagesPaths(Registry.LocalMachine, key, velbeLioPackagesPathFinder.DefaultInstallDirValueName, paths);
            velbeLioPackagesPathFinder.AddInstalledPackagesPaths(Registry.CurrentUser, key, "InstallDir", paths);
            velbeLioPackagesPathFinder.AddCurrentAssemblyPath(paths);
            // The second call must not add the assembly's own folder a second time.
            velbeLioPackagesPathFinder.AddCurrentAssemblyPath(paths);

            string own = Path.GetDirectoryName(typeof(velbeLioPackagesPathFinder).Assembly.Location);
            Assert.Equal(new[] { "/opt/machine", "/opt/user", own }, paths);
            Registry.LocalMachine.DeleteSubKeyTree(key);
            Registry.CurrentUser.DeleteSubKeyTree(key);
        }
    }

    public class RegistryMonitorTests
    {
        [Fact]
        public void SignalsSubkeyAddedHereAndByAnotherProcess()
        {
            // An AutoResetEvent clears itself after each successful wait, so each WaitOne needs a
            // fresh change to succeed.
            var changed = new AutoResetEvent(false);
            using (var monitor = new PlatformCS.RegistryMonitor(PlatformCS.RegistryMonitor.HKEY_LOCAL_MACHINE,
                @"SOFTWARE\velbeLio\MonitorTest", true, PlatformCS.RegistryMonitor.MonitorOptions.AddingDeletingKeys))
            {
                monitor.RegistryChanged = (s, e) => changed.Set();
                monitor.Start();
                // No signal may arrive within half a second of starting, before any key has
                // changed.
                Assert.False(changed.WaitOne(500));
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\velbeLio\MonitorTest\here").Close();
                Assert.True(changed.WaitOne(5000));

                // The monitor is started again, and the next subkey is created by a separate
                // csharp process. This checks that changes made outside this process are signalled
                // too.
                monitor.Start();
                Fixture.RunInOtherProcess(@"Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@""SOFTWARE\velbeLio\MonitorTest\there"").Close();");
                Assert.True(changed.WaitOne(5000));
            }
        }
    }

    public class GameDataTests
    {
        [Fact]
        public void ProviderListsInstalledGamesAsTheSoftwarePanelLoadsIt()
        {
            string native = Fixture.InstallGame("ExampleNativeGame", "nativegame.exe");
            // Clears any modded game entry left by another test, so the provider must not list it.
            Fixture.Uninstall("ExampleModdedGame");
            var provider = GameDataAssemblyInterface.Create(typeof(GameDataProvider).Assembly);

            List<GameDataInterface> games = provider.Enumerate().ToList();

            // The game is looked up by its lower-cased program path, which is the ID InstallGame
            // returns.
            GameDataInterface game = Assert.Single(games, g => g.Id == native);
            Assert.Equal("ExampleNativeGame", game.FriendlyName);
            Assert.Equal("Games", game.Group);
            Assert.True(game.IsNative);
            Assert.True(game.SelectedProfile.SupportsEffect("fan"));
            Assert.DoesNotContain(games, g => g.FriendlyName == "ExampleModdedGame");
            Assert.True(provider.IsAvailable(native));
            Assert.Equal(native, provider.GetGameById(native).Id);
            // A path with no uninstall entry is reported as unavailable, and looking it up returns
            // null rather than throwing.
            Assert.False(provider.IsAvailable("/nowhere/game.exe"));
            Assert.Null(provider.GetGameById("/nowhere/game.exe"));
            Fixture.Uninstall("ExampleNativeGame");
        }

        [Fact]
        public void ScannerTellsNativeAndInstalledSoftware()
        {
            string native = Fixture.InstallGame("ExampleNativeGame", "nativegame.exe");
            var scanner = new NativeGameScanner();

            // The upper-cased path still matches, so path comparison ignores case. The lookup by
            // display name matches "example native game" to the key ExampleNativeGame despite the
            // different case and spacing.
            Assert.True(scanner.IsNative(native.ToUpper(), ""));
            Assert.True(scanner.IsInstalled("example native game", "1.0"));
            Assert.False(scanner.IsInstalled("Example Modded Game", "1.0"));
            // A known file name with the wrong title and an unknown file with the right title both
            // fail, so a match needs both.
            Assert.False(scanner.IsNative("/opt/other/windowgame.exe", "Another title"));
            Assert.False(scanner.IsNative("/opt/other/unknown.exe", "Example Window"));

            // A program matched by its window title is remembered as added by hand.
            string byHand = Path.Combine(Fixture.NewFolder(), "windowgame.exe");
            File.WriteAllText(byHand, "");
            // A title that contains "Example Window" is enough to match, and the program is then
            // listed by its path.
            Assert.True(scanner.IsNative(byHand, "The Example Window 2"));
            Assert.True(scanner.GetAvailableGames().ContainsKey(byHand));
            File.Delete(byHand);
            // Once the file is deleted, the program added by hand drops out of the available
            // games.
            Assert.False(scanner.GetAvailableGames().ContainsKey(byHand));
            Fixture.Uninstall("ExampleNativeGame");
        }

        [Fact]
        public void AGameWithoutAnInstallLocationIsFoundInItsUninstallersFolder()
        {
            string folder = Fixture.NewFolder();
            File.WriteAllText(Path.Combine(folder, "nativegame.exe"), "");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Fixture.UninstallRoot + "ExampleNativeGame"))
            {
                // An empty InstallLocation makes the scanner use the uninstaller's folder instead,
                // and nativegame.exe is found there.
                key.SetValue("InstallLocation", "");
                key.SetValue("UninstallString", Path.Combine(folder, "uninstall.exe"));
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Fixture.UninstallRoot + "ExampleDatedGame"))
                key.SetValue("UninstallString", "\"" + Path.Combine(folder, "uninstall.exe") + "\"");
            var scanner = new NativeGameScanner();

            var games = scanner.GetAvailableGames();

            Assert.True(games.ContainsKey(Path.Combine(folder, "nativegame.exe").ToLower()));
            var dated = new GameDataInterface(scanner.GetGameById(Path.Combine(folder, "datedgame.exe").ToLower()));
            Assert.NotNull(dated.UpdateInfo);
            Fixture.Uninstall("ExampleNativeGame");
            Fixture.Uninstall("ExampleDatedGame");
        }

        [Fact]
        public void AProgramGoneWhileTheListIsReadIsLeftOut()
        {
            // Two separate folders, each holding a windowgame.exe, so the same file name has two
            // IDs.
            var programs = Enumerable.Repeat("windowgame.exe", 2).Select(exe => Path.Combine(Fixture.NewFolder(), exe)).ToList();
            var scanner = new NativeGameScanner();
            foreach (string program in programs)
            {
                File.WriteAllText(program, "");
                Assert.True(scanner.IsNative(program, "Example Window"));
            }
            var provider = GameDataAssemblyInterface.Create(typeof(GameDataProvider).Assembly);

            using (IEnumerator<GameDataInterface> games = provider.Enumerate().GetEnumerator())
            {
                Assert.True(games.MoveNext());
                // Deleting every program after the first item is read checks that later items are
                // tested for existence as they are enumerated.
                programs.ForEach(File.Delete);
                while (games.MoveNext())
                    Assert.DoesNotContain(games.Current.Id, programs);
            }
        }

        [Theory]
        [InlineData("1.1", false)]
        [InlineData("1.2", true)]
        [InlineData("1.10", true)]
        [InlineData("2.0", true)]
        [InlineData("1.1 beta", false)]
        public void PatchCountsAsInstalledFromItsRequiredVersionOn(string installedVersion, bool patched)
        {
            // InstallGame stores the theory's installedVersion as DisplayVersion.
            string id = Fixture.InstallGame("ExamplePatchedGame", "patchedgame.exe", installedVersion);
            var scanner = new NativeGameScanner();
            // The scan runs before the lookup by ID, as it does in the other tests that look games
            // up.
            scanner.GetAvailableGames();

            var game = new GameDataInterface(scanner.GetGameById(id));

            // The versions are compared by number per part: "1.10" passes although it sorts below
            // "1.2" as text, while "1.1" and "1.1 beta" fail. When patched, the game counts as
            // native and has no update info.
            Assert.Equal(patched, game.IsNative);
            Assert.Equal(patched, game.UpdateInfo == null);
            Fixture.Uninstall("ExamplePatchedGame");
        }
    }

    public class UtilsTests
    {
        [Fact]
        public void FxGenSettingsAreReadAndStored()
        {
            // Without the settings key, FXGen reads as enabled but unavailable.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\velbeLio\Gaming FXGen", false);
            Assert.True(FXGenController.GetFxGenEnabled());
            Assert.False(FXGenController.IsFxGenAvailable());

            FXGenController.SetFxGenEnabled(false);
            Assert.False(FXGenController.GetFxGenEnabled());
            // Enabling starts FXGen, which is not installed.
            Assert.ThrowsAny<Exception>(() => FXGenController.SetFxGenEnabled(true));

            // Pointing the executable path at /bin/true makes FXGen available, and enabling it
            // then succeeds.
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\velbeLio\Gaming FXGen", "FXGenExePath", "/bin/true");
            Assert.True(FXGenController.IsFxGenAvailable());
            FXGenController.SetFxGenEnabled(true);
            Assert.True(FXGenController.GetFxGenEnabled());
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\velbeLio\Gaming FXGen");
        }

        [Fact]
        public void TemporaryPathIsRemovedOnDispose()
        {
            string folder, file;
            using (var temporary = new TemporaryPath())
            {
                folder = temporary.PathName;
                file = temporary.CreateEmptyFile("a.txt");
                Assert.True(File.Exists(file));
            }
            // Disposing a TemporaryPath deletes its folder and the files created in it.
            Assert.False(Directory.Exists(folder));

            var kept = new TemporaryPath();
            // Replacing OnDispose with a no-op keeps the folder, so the test deletes it itself;
            // Directory.Delete works here only because the folder is empty.
            kept.OnDispose = () => { };
            kept.Dispose();
            Assert.True(Directory.Exists(kept.PathName));
            Directory.Delete(kept.PathName);
        }
    }
}
