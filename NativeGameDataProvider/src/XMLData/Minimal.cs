/*
 * Looks up KeyName in the native uninstall root, then in Wow6432Node. A hit is wrapped in
 * MinimalGameData, and none gives null.
 */
using Microsoft.Win32;

namespace NativeGameDataProvider.XMLData
{
    public class Minimal : Standard
    {
        public override IGameData Open()
        {
            RegistryKey key = LocalMachine.OpenSubKey(uninstallRoot + KeyName);
            if (key == null)
                key = LocalMachine.OpenSubKey(uninstallRootx64 + KeyName);
            if (key == null)
                return null;

            return new MinimalGameData(this, key, IsNative);
        }
    }
}
