using Microsoft.Win32;

namespace NativeGameDataProvider.XMLData
{
    /// <summary>
    /// Opens KeyName under the Uninstall key, falling back to Wow6432Node. Returns null when
    /// absent, otherwise an UnrealGameData for the key.
    /// </summary>
    public class Unreal : Standard
    {
        public override IGameData Open()
        {
            RegistryKey key = LocalMachine.OpenSubKey(uninstallRoot + KeyName);
            if (key == null)
                key = LocalMachine.OpenSubKey(uninstallRootx64 + KeyName);
            if (key == null)
                return null;

            return new UnrealGameData(this, key, IsNative);
        }
    }
}
