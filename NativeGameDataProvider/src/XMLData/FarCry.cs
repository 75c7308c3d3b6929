/*
 * Finds the install entry under the Uninstall key, then under Wow6432Node. Returns null if neither
 * exists, otherwise a FarCryGameData over the open key.
 */
using Microsoft.Win32;

namespace NativeGameDataProvider.XMLData
{
    public class FarCry : Standard
    {
        public override IGameData Open()
        {
            RegistryKey key = LocalMachine.OpenSubKey(uninstallRoot + KeyName);
            if (key == null)
                key = LocalMachine.OpenSubKey(uninstallRootx64 + KeyName);
            if (key == null)
                return null;

            return new FarCryGameData(this, key, IsNative);
        }
    }
}
