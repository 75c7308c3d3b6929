/*
 * Performs the same two-path Uninstall lookup as Standard, but builds a QuakeWarsGameData and
 * passes IsNative through. Returns null when neither path has KeyName.
 */
using Microsoft.Win32;

namespace NativeGameDataProvider.XMLData
{
    #region QuakeWars
    public class QuakeWars : Standard
    {
        public override IGameData Open()
        {
            RegistryKey key = LocalMachine.OpenSubKey(uninstallRoot + KeyName);
            if (key == null)
                key = LocalMachine.OpenSubKey(uninstallRootx64 + KeyName);
            if (key == null)
                return null;

            return new QuakeWarsGameData(this, key, IsNative);
        }
    }
    #endregion
}
