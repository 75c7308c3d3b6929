/*
 * Game entry whose id is the configured executable placed in the folder of the uninstaller named
 * in its registry key.
 */
namespace NativeGameDataProvider
{
    using System.IO;
    using Microsoft.Win32;

    class MinimalGameData : StandardGameData
    {
        public MinimalGameData(XMLData.Minimal parent, RegistryKey key, bool isNative)
            : base(parent, key)
        {
        }

        public override string Id
        {
            get
            {
                string app = (string)Key.GetValue("UninstallString");
                string folder = Path.GetDirectoryName(app);
                return Path.Combine(folder, parent.ExeName);
            }
        }
    }
}
