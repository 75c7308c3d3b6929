using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace PlatformCS
{
    /// <summary>
    /// Enables a client to monitor Registry key for changes.
    /// </summary>
    public class RegistryMonitor: IDisposable
    {
        // P/Invoke constants
        private const int KEY_QUERY_VALUE = 0x0001;
        private const int KEY_NOTIFY = 0x0010;
        private const int STANDARD_RIGHTS_READ = 0x00020000;

        /// <summary>
        /// Predefined root key - HKEY_CLASSES_ROOT.
        /// </summary>
        public static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));

        /// <summary>
        /// Predefined root key - HKEY_CURRENT_USER.
        /// </summary>
        public static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        /// <summary>
         /// Predefined root key - HKEY_LOCAL_MACHINE.
        /// </summary>
        public static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));

        /// <summary>
        /// A combination of flags that specifies changes to watch for.
        /// </summary>
        [Flags]
        public enum MonitorOptions
        {
            /// <summary>
            /// Notify the caller if a subkey is added or deleted
            /// </summary>
            AddingDeletingKeys = 0x0001,

            /// <summary>
            /// Notify the caller of changes to the value of the monitored key
            /// and of changes to the values of any of the key's subkeys.
            /// </summary>
            ChangingValues = 0x0004
            
        }

        private IntPtr RegHandle;
        private Thread MonitorThread;
        private MonitorOptions Flags;
        private bool WatchSubTree;
        private AutoResetEvent changedEvent = new AutoResetEvent(false);
        private bool eventClosed = false;
        // Event to fire when registry value has changed
        /// <summary>
        /// Event raised when change has occurred.
        /// </summary>
        public EventHandler RegistryChanged;

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern int RegCreateKeyEx(IntPtr hKey, string subKey, uint reserved, string className, int options,
            int samDesired, IntPtr security, out IntPtr resultKey, IntPtr disposition);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool bWatchSubtree, int dwNotifyFilter, IntPtr hEvent, bool fAsynchronous);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern int RegCloseKey(IntPtr hKey);

        /// <summary>
        /// Constructor for RegistryMonitor
        /// </summary>
        /// <param name="root">The predefined root</param>       
        /// <param name="subKey">The path of the subKey within the registry tree structure </param>
        /// <param name="watchSubTree">true to monitor subkeys</param>
        /// <param name="flags">A combination of values that specifies changes to watch for </param>
        public RegistryMonitor(IntPtr root, string subKey, bool watchSubTree, MonitorOptions flags)
        {
            openKey(root, subKey);
            Flags = flags;
            WatchSubTree = watchSubTree;
        }

        private void openKey(IntPtr root, string subKey)
        {
            int result = RegCreateKeyEx(root, subKey, 0, null, 0,
                KEY_QUERY_VALUE | KEY_NOTIFY | STANDARD_RIGHTS_READ, IntPtr.Zero, out RegHandle, IntPtr.Zero);
            if (result != 0)
            {
                throw new Exception("Specified registry key does not exist: " + subKey);
            }
        }

        /// <summary>
        /// Cleans up the instance of RegistryMonitor.
        /// </summary>
        public void Dispose()
        {
            eventClosed = true;
            changedEvent.Close();
            closeKey();
        }

        /// <summary>
        /// Closes connection to the registry key.
        /// </summary>
        private void closeKey()
        {
            if (RegHandle != IntPtr.Zero)
            {
                RegCloseKey(RegHandle);
                RegHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Starts to monitor.
        /// </summary>
        public void Start()
        {
            if (RegistryChanged == null)
            {
                throw new ArgumentNullException("RegistryChanged");
            }
            int result = RegNotifyChangeKeyValue(RegHandle, WatchSubTree, (int) Flags, changedEvent.SafeWaitHandle.DangerousGetHandle(), true);
            if (result != 0)
            {
                throw new Exception("RegNotifyChangeKeyValue failed, error code: " + result);
            }
            MonitorThread = new Thread(new ThreadStart(monitorThread));
            MonitorThread.IsBackground = true;
            MonitorThread.Start();
        }

        private void monitorThread()
        {
            try
            {
                changedEvent.WaitOne();
                if (!eventClosed)
                {
                    RegistryChanged(this, null);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
