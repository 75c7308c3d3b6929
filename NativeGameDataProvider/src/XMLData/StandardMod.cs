/*
 * Describes a mod or add-on and reports whether its uninstall entry exists. Open never returns
 * null. It checks the native uninstall root, then Wow6432Node, and returns a GameUpdateInfo that
 * carries this description and the installed flag. The read-only properties give ModInfoInterface
 * access to the public fields.
 */
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace NativeGameDataProvider.XMLData
{
	public class StandardMod : BaseData, ModInfoInterface
    {
        protected const string uninstallRoot = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        protected const string uninstallRootx64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\";

        public string KeyName;
        public string ExeName;
        public bool UseUpdater;

        public string Description;
        public string url;

        public override IGameData Open()
        {
            bool installed = false;            

            RegistryKey key = LocalMachine.OpenSubKey(uninstallRoot + KeyName);
            if (key == null)
                key = LocalMachine.OpenSubKey(uninstallRootx64 + KeyName);

            if (key == null)
                installed = false;
            else
                installed = true;
            // Only the key's existence matters, so it is closed once checked.
            if (key != null)
                key.Close();

            return new GameUpdateInfo(this, installed);  
        }

        /// <summary>
        /// Each property returns its field unchanged.
        /// </summary>
        public string KeyNameProperty { get { return KeyName; } }
        public string ExeNameProperty { get { return ExeName; } }
        public bool UseUpdaterProperty { get { return UseUpdater; } }
        public string DescriptionProperty { get { return Description; } }
        public string UrlProperty { get { return url; } }
    }
}
