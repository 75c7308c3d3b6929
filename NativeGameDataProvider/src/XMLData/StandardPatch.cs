/*
 * Describes a patch and decides whether it still needs installing. Open finds the uninstall entry
 * in either registry view and reads the installed version. That is the file version of
 * InstallLocation\ExeName when FileVersion is set, otherwise the entry's DisplayVersion.
 * PatchIsInstalled compares it with the required value. An applied patch gives null; a missing
 * entry or an older version gives a GameUpdateInfo.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace NativeGameDataProvider.XMLData
{
	public class StandardPatch : BaseData, ModInfoInterface
    {
        protected const string uninstallRoot = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        protected const string uninstallRootx64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\";

        public string KeyName;
        public string ExeName;
        public string DisplayVersion;
        public string FileVersion;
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
            {
                string version;
                string requiredVersion;

                // FileVersion takes precedence, and DisplayVersion is used only when FileVersion
                // is null.
                if (FileVersion != null)
                {
                    requiredVersion = FileVersion;
                    // Without an InstallLocation or the file there is no version, so the patch
                    // counts as not installed.
                    string installLocation = key.GetValue("InstallLocation") as string;
                    string fileLocation = installLocation == null ? null : Path.Combine(installLocation, ExeName).ToLower();
                    version = File.Exists(fileLocation) ? FileVersionInfo.GetVersionInfo(fileLocation).FileVersion : null;
                }
                else
                {
                    requiredVersion = DisplayVersion;
                    version = (string)key.GetValue("DisplayVersion");
                }

                // Returning null here means an applied patch gives no update entry, so callers
                // must check for null.
                if (PatchIsInstalled(requiredVersion, version))
                {
                    installed = true;
                    return null;
                }
            }

            // Every path that reaches this line has installed still false.
            return new GameUpdateInfo(this, installed);  
        }

        public string KeyNameProperty { get { return KeyName; } }
        public string ExeNameProperty { get { return ExeName; } }
        public bool UseUpdaterProperty { get { return UseUpdater; } }
        public string DescriptionProperty { get { return Description; } }
        public string UrlProperty { get { return url; } }

        private static bool PatchIsInstalled(string requiredVersion, string currentVersion)
        {
            try
            {
                // A null version makes Split throw, and the outer catch turns that into false.
                string[] required = requiredVersion.Split(new char[] { '.', ',' });
                string[] current = currentVersion.Split(new char[] { '.', ',' });

                for (int i = 0; i < required.Length; i++)
                {
                    // A current version with fewer parts counts as installed. Required 1.2.3
                    // against current 1.2 returns true here.
                    if (i >= current.Length)
                        return true;

                    try
                    {
                        // Empty, non-numeric or overflowing parts make Convert throw and fall
                        // through to the string comparison below.
                        int requiredInt = Convert.ToInt32(required[i]);
                        int currentInt = Convert.ToInt32(current[i]);

                        // The first part that differs decides.
                        if (currentInt < requiredInt)
                            return false;
                        if (currentInt > requiredInt)
                            return true;
                    }
                    catch
                    {
                        // Non-numeric parts fall back to string order.
                        int cmp = string.Compare(current[i], required[i]);
                        if (cmp < 0)
                            return false;

                        if (cmp > 0)
                            return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }        
    }
}
