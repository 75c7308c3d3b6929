/*
 * Performs the same two-path Uninstall lookup as Standard, but returns a TorqueGameData and passes
 * IsNative in. Returns null when neither path contains KeyName.
 */
using Microsoft.Win32;

namespace NativeGameDataProvider.XMLData
{
    #region Torque
    public class Torque : Standard
    {
        public override IGameData Open()
        {
            RegistryKey key = LocalMachine.OpenSubKey(uninstallRoot + KeyName);
            if (key == null)
                key = LocalMachine.OpenSubKey(uninstallRootx64 + KeyName);
            if (key == null)
                return null;

            return new TorqueGameData(this, key, IsNative);
        }
    }
    #endregion
}
