/*
 * Tests the notification daemon's MainForm in-process through the daemon alias, reaching its
 * private handlers by reflection and counting HasShownNotification events. Notifications arrive as
 * WM_COPYDATA messages built by hand and wait in the form's queue until clicked. The tests cover
 * three things. The tray icon follows the AlwaysShowNotificationIcon DWORD that the preferences
 * page writes. Clicking a queued balloon runs its command. The daemon starts the control panel,
 * whose command line is read from /proc. Dispose closes the form and deletes the Updater key, so
 * each test starts with no stored setting.
 */
extern alias daemon;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using daemon::norteTec;

namespace velbeLio.Tests
{
    public class DaemonTests : IDisposable
    {
        const string Updater = @"HKEY_CURRENT_USER\SOFTWARE\velbeLio\Updater";
        readonly MainForm form;
        readonly NotifyIcon icon;
        int shown;

        public DaemonTests()
        {
            form = new MainForm();
            form.HasShownNotification += (s, e) => shown++;
            icon = (NotifyIcon)Ui.Field(form, "AppIcon");
        }

        public void Dispose()
        {
            form.Close();
            form.Dispose();
            icon.Dispose();
            // The false argument makes a missing key no error.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\velbeLio\Updater", false);
        }

        void Invoke(string method, params object[] args)
        {
            // Finds a non-public instance method by name; Invoke wraps any exception the method
            // throws in a TargetInvocationException.
            typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        /// <summary>Delivers a notification as WM_COPYDATA, in the block layout the README states.</summary>
        void Notify(string title, string command, string arguments)
        {
            // Six fields, each ended by a NUL: title, text, two fixed fields, command and
            // arguments, such as Note, Text of Note, Info, 5, touch and a path.
            string block = string.Join("\0", title, "Text of " + title, "Info", "5", command, arguments) + "\0";
            IntPtr data = Marshal.StringToHGlobalUni(block);
            // A COPYDATASTRUCT holds a pointer-sized tag, a 32-bit byte count and a data pointer.
            // On 64-bit the count sits at 8 and the pointer, after padding, at 16, which the
            // IntPtr.Size offsets give on both widths.
            IntPtr copydata = Marshal.AllocHGlobal(3 * IntPtr.Size);
            Marshal.WriteIntPtr(copydata, IntPtr.Zero);
            // The byte count is two bytes per UTF-16 char and leaves out the extra terminator that
            // StringToHGlobalUni adds; a 30-char block gives 60.
            Marshal.WriteInt32(copydata, IntPtr.Size, block.Length * 2);
            Marshal.WriteIntPtr(copydata, 2 * IntPtr.Size, data);
            // 0x4A is WM_COPYDATA; wParam carries BalloonItem's identifier.
            object[] args = { Message.Create(form.Handle, 0x4A, (IntPtr)BalloonItem.CopydataIdentifier, copydata) };
            Invoke("DefWndProc", args);
        }

        System.Collections.Generic.Queue<BalloonItem> Queue
        {
            get { return (System.Collections.Generic.Queue<BalloonItem>)Ui.Field(form, "m_QueuedNotifications"); }
        }

        [Fact]
        public void TheTrayIconFollowsTheSettingEveryTime()
        {
            // With no stored setting the icon shows.
            Assert.True(icon.Visible);
            Notify("Note", "touch", Path.Combine(Fixture.NewFolder(), "unused"));
            Invoke("OnBalloonTipClosed", icon, EventArgs.Empty);
            Assert.True(icon.Visible, "a closed balloon hid the icon that the setting shows");
            // Switching 0, 1, 0 checks that every change is followed, not only the first.
            foreach (int value in new[] { 0, 1, 0 })
            {
                Registry.SetValue(Updater, "AlwaysShowNotificationIcon", value);
                Assert.True(Ui.Pump(() => icon.Visible == (value == 1)), "AlwaysShowNotificationIcon " + value);
            }
        }

        /// <summary>Clicks the balloon on screen (Mono draws it as a window of its own).</summary>
        static void ClickBalloon()
        {
            Form balloon = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "BalloonWindow");
            // A left press at 5,5 acts as the user's click on the balloon.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(balloon, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        }

        [Fact]
        public void NotificationsQueueAndAClickRunsTheCommand()
        {
            string marker = Path.Combine(Fixture.NewFolder(), "clicked");
            Notify("First", "touch", marker + "1");
            Notify("Second", "touch", marker + "2");
            Notify("Third", "touch", marker + "3");
            Assert.Equal(new[] { "First", "Second", "Third" }, Queue.Select(i => i.Title));
            // All three are queued, but only the first is shown.
            Assert.Equal(1, shown);

            // Each click runs the command of the balloon clicked, then the next one shows.
            for (int i = 1; i <= 3; i++)
            {
                ClickBalloon();
                Assert.True(Ui.Pump(() => File.Exists(marker + i)), "notification " + i);
                Assert.False(File.Exists(marker + (i + 1)));
                // Click i shows the next one: i 1 gives 2, i 2 gives 3, and i 3 leaves 3 because
                // the queue is then empty.
                Assert.Equal(Math.Min(i + 1, 3), shown);
            }
            Assert.Empty(Queue);
        }

        static string[] CommandLine(Process process)
        {
            // Linux ends each argument with a NUL, so splitting leaves an empty last element: with
            // no argument the result is mono, the path and an empty string. A process that is gone
            // gives an IOException and an empty array.
            try { return File.ReadAllText("/proc/" + process.Id + "/cmdline").Split('\0'); }
            catch (IOException) { return new string[0]; }
        }

        /// <summary>Waits for the control panel that the daemon started, stops it and returns its argument.</summary>
        static string StartedControlPanel()
        {
            string[] commandLine = null;
            // Index 1 because mono is argument 0; the lambda keeps the array of the last process
            // tested, which is the matching one once FirstOrDefault stops.
            Func<Process, bool> isControlPanel = p => (commandLine = CommandLine(p)).Length > 1 && commandLine[1].EndsWith("rentaTo.exe");
            Process started = null;
            Assert.True(Ui.Pump(() => (started = Process.GetProcesses().FirstOrDefault(isControlPanel)) != null));
            started.Kill();
            // After the kill the cmdline is empty or unreadable, which gives a length of 1 or 0.
            Assert.True(Ui.Pump(() => CommandLine(started).Length <= 1));
            // rentaTo.exe must be started from the daemon's own folder.
            Assert.Equal(typeof(MainForm).Assembly.Location.Replace("norteTec.exe", "rentaTo.exe"), commandLine[1]);
            // For a start with no argument this is the empty trailing element, so the double-click
            // case yields an empty string.
            return commandLine[2];
        }

        [Fact]
        public void DoubleClickAndAnEmptyCommandStartTheControlPanelFromItsInstallFolder()
        {
            // Registered below with the daemon's own folder, so a double-click then finds
            // rentaTo.exe there.
            const string ControlPanel = "{93F00A69-865C-4FEE-AB52-EF2312A28252}";
            // With no control panel where the daemon looks, a double-click tells so and the daemon stays.
            Assert.Contains("rentaTo.exe", Assert.Single(Ui.CloseDialogs(() => Invoke("onDoubleClick", this, EventArgs.Empty))));
            Ui.RegisterPackage(ControlPanel, Path.GetDirectoryName(typeof(MainForm).Assembly.Location));
            try
            {
                Invoke("onDoubleClick", this, EventArgs.Empty);
                Assert.Equal("", StartedControlPanel());

                // An empty command with preferencesPanel as argument must start the control panel
                // with that panel id.
                Notify("Update", "", "preferencesPanel");
                ClickBalloon();
                Assert.Equal("preferencesPanel", StartedControlPanel());
            }
            finally
            {
                Ui.RemovePackage(ControlPanel);
            }
        }
    }
}
