/*
 * Builds the media player entry from the machine-wide registry when both the player's key and a
 * configured package key name exist. Whether the updater lists that package as installed decides
 * between an installed entry and one carrying update info built from the configured fields.
 */
using System;
using Microsoft.Win32;

namespace NativeGameDataProvider.XMLData
{
    public class WindowsMediaPlayer : BaseData
    {
        public string KeyName;
        public string Description;
        public string url;
        public bool UseUpdater;

        public override IGameData Open()
        {
            RegistryKey key = LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\MediaPlayer");
            // Returns null when the player's key is missing or no key name was configured.
            if (key != null && !string.IsNullOrEmpty(KeyName))
            {
                RegistryKey key2 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\velbeLio\\Updater\\InstalledPackages\\" + KeyName);
                if (key2 != null)   // package is installed
                {
                    key2.Close();
                    // Only the existence of the package key matters, so it is closed at once and
                    // no update info is attached.
                    return new WMPData(key, true, null);
                }
                else    // package is not installed
                {
                    var modInfo = new WMPModData(KeyName, Description, url, UseUpdater);

                    GameUpdateInfo gameUpdateInfo = new GameUpdateInfo(modInfo, false);

                    return new WMPData(key, false, gameUpdateInfo);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Adapts the configured fields to the mod metadata interface; it has no executable, so
    /// ExeNameProperty is empty.
    /// </summary>
    internal class WMPModData : BaseData, ModInfoInterface
    {
        public string keyName;
        public string description;
        public string url;
        public bool useUpdater;

        public WMPModData(string KeyName, string Description, string url, bool UseUpdater)
        {
            keyName = KeyName;
            description = Description;
            this.url = url;
            useUpdater = UseUpdater;
        }

        public string KeyNameProperty
        {
            get { return keyName; }
        }

        public string ExeNameProperty
        {
            get { return String.Empty; }
        }

        public bool UseUpdaterProperty
        {
            get { return useUpdater; }
        }

        public string DescriptionProperty
        {
            get { return description; }
        }

        public string UrlProperty
        {
            get { return url; }
        }

        public override IGameData Open()
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
