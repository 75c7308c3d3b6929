using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using Zentevik.velbeLio.Incubator.ControlPanel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Linq;


namespace Zentevik.velbeLio.Incubator.ControlPanel
{
    class Program
    {
        /// <summary>
        /// Enumeration to support displaying the main window upon duplicate control panel instance launch
        /// </summary>
        public enum ShowWindowConstants
        {
            SW_HIDE = 0,
            SW_SHOWNORMAL = 1,
            SW_NORMAL = 1,
            SW_SHOWMINIMIZED = 2,
            SW_SHOWMAXIMIZED = 3,
            SW_MAXIMIZE = 3,
            SW_SHOWNOACTIVATE = 4,
            SW_SHOW = 5,
            SW_MINIMIZE = 6,
            SW_SHOWMINNOACTIVE = 7,
            SW_SHOWNA = 8,
            SW_RESTORE = 9,
            SW_SHOWDEFAULT = 10,
            SW_FORCEMINIMIZE = 11,
            SW_MAX = 11
        }

        /// <summary>
        /// P/Invoke signature for ShowWindowAsync in User32.dll
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        public static extern int ShowWindowAsync(IntPtr hWnd, int swCommand);

        /// <summary>
        /// P/Invoke signature for SetForegroundWindow in User32.dll
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern int SetForegroundWindow(int hWnd);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool createdNew;

            //create mutex with permissions for authenticated users. 
            MutexSecurity mutexPermissions = new MutexSecurity();
            // SID for matching for all users in your domain/workgroup
            SecurityIdentifier authenticatedUsersSID = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
            //Give the user permissions for read/write/create
            mutexPermissions.AddAccessRule(new MutexAccessRule(authenticatedUsersSID, MutexRights.FullControl, AccessControlType.Allow));

            // try to create mutex in global namespace - this will fail on XP
            Mutex velbeLioGlobalMutex = new Mutex(false, "Global\\rentaToAppMutex", out createdNew, mutexPermissions);
            // try to create mutex in local namespace - non XSP systems will reject this
            Mutex velbeLioLocalMutex = new Mutex(false, "rentaToAppMutex", out createdNew, mutexPermissions);

            try
            {
                Process[] processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                if (processes.Length == 1)
                {
                    RunControlPanel(args);
                }
                else
                {
                    bool activated = false;
                    foreach (Process process in processes)
                    {
                        if (process.MainWindowHandle != IntPtr.Zero)
                        {
                            // These special process restores the window state from minimize and gives focus
                            ShowWindowAsync(process.MainWindowHandle, (int)ShowWindowConstants.SW_MINIMIZE);
                            ShowWindowAsync(process.MainWindowHandle, (int)ShowWindowConstants.SW_SHOWNORMAL);
                            activated = true;
                            break;
                        }
                    }

                    if (!activated)
                    {
                        // The control panel is probably starting up.
                        // Allow another instance to start.
                        RunControlPanel(args);
                    }
                }
            }
            catch (Exception e)
            {
                handleUncaughtException(e);
            }

            velbeLioLocalMutex.Close();
            velbeLioGlobalMutex.Close();
        }

        /// <summary>
        /// Run the control panel after environment has been setup
        /// </summary>
        static private void RunControlPanel(string[] args)
        {
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Process[] controlPanelProcesses = Process.GetProcessesByName("rentaTo");
            if (controlPanelProcesses.Length == 1)
            {
                if (args.Length > 0)
                    Application.Run(new rentaTo(args[0]));
                else
                    Application.Run(new rentaTo(null));
            }
            else
            {
                SetForegroundWindow(controlPanelProcesses[0].MainWindowHandle.ToInt32());
            }
   
        }

        [Conditional("DEBUG")]
        private static void handleUncaughtException(Exception e)
        {
            MessageBox.Show(e.Message + "\n" + e.StackTrace, "Uncaught exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
