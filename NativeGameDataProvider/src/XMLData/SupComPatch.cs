using Microsoft.Win32;
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace NativeGameDataProvider.XMLData
{
    /// <summary>
    /// Decides by file date rather than version: a game executable written after the cutoff counts
    /// as patched.
    /// </summary>
    public class SupComPatch : StandardPatch
    {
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
                string installLocation = key.GetValue("InstallLocation") as string;
                string fileLocation = installLocation == null ? null : Path.Combine(installLocation, ExeName).ToLower();

                DateTime lastWrite = fileLocation == null ? DateTime.MinValue : File.GetLastWriteTime(fileLocation);

                // A missing InstallLocation or file gives the minimum file time, which is always
                // before the cutoff, so it counts as unpatched.
                if (lastWrite > new DateTime(2007,12,17))
                {
                    //returning a null, consumers are expected to NullRef check
                    installed = true;
                    return null;
                }

            }

            return new GameUpdateInfo(this, installed);  
        }
    }
}
