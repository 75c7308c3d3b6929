/*
 * Watches one registry key and raises a callback on a background thread when it changes. The
 * constructor opens the key with notify rights. Start registers RegNotifyChangeKeyValue
 * asynchronously against an AutoResetEvent, then starts a thread that waits for that event once
 * and calls RegistryChanged. Each Start call therefore gives at most one callback. Dispose sets
 * eventClosed before closing the event and the key, so a thread that wakes afterwards does not
 * raise the callback.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace PlatformCS
{
    public class RegistryMonitor : IDisposable
    {
        #region NativeMethods
        /// <summary>
        /// RegCreateKeyEx opens the key, or creates it if it is absent. Its return value is a Win32
        /// error code, where 0 means success.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError=true)]
        private static extern int RegCreateKeyEx(
            IntPtr hKey, 
            string subKey, 
            uint reserved, 
            string className, 
            int options, 
            int samDesired, 
            IntPtr security, 
            out IntPtr resultKey, 
            IntPtr disposition);

        [DllImport("advapi32.dll", SetLastError = true)]
        static private extern int RegNotifyChangeKeyValue(IntPtr hKey, bool bWatchSubtree, int dwNotifyFilter, IntPtr hEvent, bool fAsynchronous);

        [DllImport("advapi32.dll", SetLastError=true)]
        private static extern int RegCloseKey(IntPtr hKey);
        #endregion

        #region NativeFields
        // for hight access and HKEY_LOCAL_MACHINE the appropriate access must be acquired
        private const int KEY_QUERY_VALUE = 1;
        /// <summary>
        /// KEY_NOTIFY is the access right that RegNotifyChangeKeyValue requires on the handle.
        /// </summary>
        private const int KEY_NOTIFY = 16;

        private const int STANDARD_RIGHTS_READ = 0x00020000;
        #endregion

        #region NativeTypes
        [Flags]
        public enum MonitorOptions
        {
            /// <summary>
            /// These values go straight to dwNotifyFilter. They equal the Win32 flags for name
            /// changes and for value (last-set) changes.
            /// </summary>
            AddingDeletingKeys = 0x00000001,
            ChangingValues = 0x00000004
        }
        #endregion

        #region Registry base keys
        /// <summary>
        /// The unchecked int cast yields a negative number, which IntPtr sign-extends on 64-bit.
        /// This matches how Windows defines these predefined handles.
        /// </summary>
        public static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000L));
        public static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001L));
        public static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002L));
        #endregion

        #region Private members
        private IntPtr RegHandle;
        private Thread MonitorThread;
        private MonitorOptions Flags;
        private bool WatchSubTree = false;
        private bool eventClosed = false;
        #endregion

        #region Construction
        /// <summary>
        /// Signalled by the system when the watched key changes. It is auto-reset, so one wait
        /// consumes one signal.
        /// </summary>
        private AutoResetEvent changedEvent = new AutoResetEvent(false);

        public RegistryMonitor(IntPtr root, string subKey, bool watchSubTree, MonitorOptions flags)
        {
            // open the specified key (throws a .NET exception if the key doesn't exist)
            openKey(root, subKey);

            this.Flags = flags;
            this.WatchSubTree = watchSubTree;
        }
        #endregion

        #region Public members
        /// <summary>
        /// Close the notify handle
        /// </summary>
        public void Dispose()
        {
            eventClosed = true;
            changedEvent.Close();
            this.closeKey();
        }

        /// <summary>
        /// A public delegate field. Start refuses to run while it is null.
        /// </summary>
        public EventHandler RegistryChanged;

        public void Start()
        {
            if (RegistryChanged == null)
            {
                // if there's no-one to call back, there's no point starting
                throw new ArgumentNullException("RegistryChanged");
            }

            int ret;
            // With fAsynchronous set to true the call returns at once and the event is signalled
            // later. DangerousGetHandle takes no reference, so changedEvent must stay open while
            // the registration is pending.
            ret = RegNotifyChangeKeyValue(RegHandle, WatchSubTree, (int)Flags, changedEvent.SafeWaitHandle.DangerousGetHandle(), true);
            if (ret != 0)
            {
                // The function returns its error code directly.
                throw new Exception("RegNotifyChangeKeyValue failed, error code: " + ret);
            }

            MonitorThread = new Thread(monitorThread);
            // A background thread, so a pending wait does not keep the process alive.
            MonitorThread.IsBackground = true;
            MonitorThread.Start();
        }
        #endregion

        #region Private members
        private void openKey(IntPtr root, string subKey)
        {
            int ret = RegCreateKeyEx(
                 root,
                 subKey,
                 0, 
                 null, 
                 0, 
                 STANDARD_RIGHTS_READ | KEY_QUERY_VALUE | KEY_NOTIFY, 
                 IntPtr.Zero, 
                 out RegHandle,
                 IntPtr.Zero);

            if (ret != 0)
            {
                throw new Exception("Specified registry key does not exist: " + subKey);
            }
        }

        private void closeKey()
        {
            // Zeroing the handle makes a second closeKey call do nothing.
            if(RegHandle != IntPtr.Zero)
            {
                RegCloseKey(RegHandle);
                RegHandle = IntPtr.Zero;
            }
        }

        private void monitorThread()
        {
            try
            {
                // Waits for one change only. The eventClosed check stops a callback after Dispose,
                // and any exception, including one from the handler, is swallowed.
                changedEvent.WaitOne();
                if(!eventClosed)
                    RegistryChanged(this, null);
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
