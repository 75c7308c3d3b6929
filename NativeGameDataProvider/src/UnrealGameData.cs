/*
 * Overrides how the executable path is found: it is taken from the folder of the uninstaller, and
 * the publisher is a fixed string.
 */
using System;
using Microsoft.Win32;
using System.IO;
using NativeGameDataProvider.XMLData;

namespace NativeGameDataProvider
{
    class UnrealGameData : StandardGameData
    {
        public UnrealGameData(Unreal parent, RegistryKey key, bool isNative)
            : base(parent, key)
        { }

        public override string Id
        {
            get
            {
                string sLoc = (string)Key.GetValue("UninstallString");
                // Example: "C:\G\System\Uninstall.exe" cut after the last backslash gives
                // "C:\G\System\", and GetDirectoryName returns "C:\G\System". The result is
                // "c:\g\system\" plus ExeName. Returns "" when there is no backslash.
                int idx = sLoc.LastIndexOf('\\');
                if (idx < 0)
                    return "";
                sLoc = Path.GetDirectoryName(sLoc.Substring(0, idx+1));
                return Path.Combine(sLoc, parent.ExeName).ToLower();
            }
        }

        public override string Publisher
        {
            get 
            {
                return "Atari";
            }
        }
    }
}
