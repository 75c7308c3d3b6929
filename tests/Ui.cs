using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("velbeLio.Tests.ByClassName", "velbeLio.Tests")]

namespace velbeLio.Tests
{
    /// <summary>Drives Windows Forms from the tests: dialogs, clicks and the message loop.</summary>
    public static class Ui
    {
        /// <summary>
        /// Runs action, closing every window that opens meanwhile (a licence gets the answer);
        /// returns their texts.
        /// </summary>
        public static List<string> CloseDialogs(Action action, DialogResult answer = DialogResult.Cancel)
        {
            var texts = new List<string>();
            var known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !known.Contains(f) && f.Visible && f.GetType().Name != "ProgressDialog").ToList())
                    {
                        texts.Add(AllText(f));
                        if (f.GetType().Name == "EulaDialog")
                            f.DialogResult = answer;
                        else
                            f.Close();
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }

        /// <summary>A window's texts; a message box's text is a field of Mono's MessageBoxForm.</summary>
        public static string AllText(Control c)
        {
            FieldInfo message = c.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return c.Text + "\n" + (message != null ? message.GetValue(c) + "\n" : "")
                + string.Join("\n", c.Controls.Cast<Control>().Select(AllText));
        }

        /// <summary>Processes window messages until the condition holds or the time is up.</summary>
        public static bool Pump(Func<bool> until, int milliseconds = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!until())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>Raises a control's Click (as a mouse click does), or LinkClicked for a link.</summary>
        public static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
            var link = control as LinkLabel;
            if (link != null && link.Links.Count > 0)
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>Folder of a test plug-in build (Signed, Unsigned, Foreign).</summary>
        public static string PluginFolder(string variant)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Fixture).Assembly.Location), "..", "tests", "plugins", variant));
        }

        public const string InstalledPackages = @"SOFTWARE\velbeLio\Updater\InstalledPackages\";

        public static void RegisterPackage(string id, string installDir)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(InstalledPackages + id))
                key.SetValue("InstallDir", installDir);
        }

        public static void RemovePackage(string id)
        {
            Registry.LocalMachine.DeleteSubKeyTree(InstalledPackages + id, false);
        }
    }

    /// <summary>
    /// Runs the test classes in the order of their names, so that each run meets the same state of
    /// the shared display and registry.
    /// </summary>
    public class ByClassName : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
        }
    }
}
