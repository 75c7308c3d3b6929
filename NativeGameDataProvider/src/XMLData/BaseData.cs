/*
 * BaseData is the base of every entry that can appear in the XML list. Open returns an IGameData
 * for the entry, or null when the program is not installed. The registry roots are static, so
 * SetTestMode redirects every instance to subkeys of a test key. Standard finds its key by
 * KeyName, first under the Uninstall root and then under the Wow6432Node copy used for 32-bit
 * programs on 64-bit Windows.
 */
using System;
using Microsoft.Win32;

namespace NativeGameDataProvider.XMLData
{
    public abstract class BaseData
    {
        protected static RegistryKey LocalMachine = Registry.LocalMachine;
        protected static RegistryKey ClassesRoot = Registry.ClassesRoot;
        protected static RegistryKey CurrentUser = Registry.CurrentUser;

        /// <summary>
        /// Changes the roots for all instances, so it must run before any Open call. CreateSubKey
        /// makes the three subkeys if they are absent.
        /// </summary>
        public static void SetTestMode(RegistryKey testRoot)
        {
            LocalMachine = testRoot.CreateSubKey("HKEY_LOCAL_MACHINE");
            ClassesRoot = testRoot.CreateSubKey("HKEY_CLASSES_ROOT");
            CurrentUser = testRoot.CreateSubKey("HKEY_CURRENT_USER");
        }
        public abstract IGameData Open();
    }

    public class Standard : BaseData
    {
        protected const string uninstallRoot = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        protected const string uninstallRootx64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// Key installation folder is listed in. Shared between modded and native registration.
        /// </summary>
        public string KeyName;
        /// <summary>
        /// Describes if the game uses fx directly
        /// </summary>
        public bool IsNative;
        /// <summary>
        /// Executable name (not including path)
        /// </summary>
        public string ExeName;

        [System.Xml.Serialization.XmlElement(Type = typeof(NativeGameScanner.NativeGameDataSerializer))]
        public BaseData ModGameData;

        public override IGameData Open()
        {
            // KeyName is appended directly, so it must be the subkey name alone, with no leading
            // backslash.
            RegistryKey key = LocalMachine.OpenSubKey(uninstallRoot + KeyName);
            if (key == null)
                key = LocalMachine.OpenSubKey(uninstallRootx64 + KeyName);
            if (key == null)
                return null;

            return new StandardGameData(this, key);
        }
    }
}
