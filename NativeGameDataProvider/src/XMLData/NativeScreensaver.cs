/*
 * Opens the screensaver's uninstall entry from either registry view and hands it to
 * NativeScreensaverData. Returns null if neither view has it.
 */
using Microsoft.Win32;

namespace NativeGameDataProvider.XMLData
{
    public class NativeScreensaver : Standard
    {
        public override IGameData Open()
        {
            RegistryKey key = LocalMachine.OpenSubKey(uninstallRoot + KeyName);
            if (key == null)
                key = LocalMachine.OpenSubKey(uninstallRootx64 + KeyName);
            if (key == null)
                return null;

            return new NativeScreensaverData(this, key, IsNative);
        }
    }
}
