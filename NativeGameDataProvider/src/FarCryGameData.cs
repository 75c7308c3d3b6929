using System;
using Microsoft.Win32;
using System.IO;
using NativeGameDataProvider.XMLData;

namespace NativeGameDataProvider
{
    class FarCryGameData : StandardGameData
    {
        public FarCryGameData(FarCry parent, RegistryKey key, bool isNative)
            : base(parent, key)
        { }

        /// <summary>
        /// The executable sits in the Bin32 subfolder; returns null when InstallLocation is
        /// missing or empty.
        /// </summary>
        public override string Id
        {
            get
            {
                string sLoc = (string)Key.GetValue("InstallLocation");
                if (!string.IsNullOrEmpty(sLoc))
                {
                    string subPath = Path.Combine(sLoc, "Bin32");
                    return Path.Combine(subPath, parent.ExeName).ToLower();
                }
                return null;
            }
        }
    }
}
