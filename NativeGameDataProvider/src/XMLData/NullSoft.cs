/*
 * Tries the native uninstall root, then Wow6432Node. A found key is wrapped in NullSoftGameData,
 * and null is returned if there is none.
 */
using Microsoft.Win32;

namespace NativeGameDataProvider.XMLData
{
    public class NullSoft : Standard
    {
        public override IGameData Open()
        {
            RegistryKey key = LocalMachine.OpenSubKey(uninstallRoot + KeyName);
            if (key == null)
                key = LocalMachine.OpenSubKey(uninstallRootx64 + KeyName);
            if (key == null)
                return null;

            return new NullSoftGameData(this, key, IsNative);
        }
    }
}
