/*
 * Declares the shared contracts: a COM-exposed detector that decides from an executable path and
 * window title whether software is native, a game entry identified by Id, and read-only mod
 * metadata read through properties.
 */
using System.Runtime.InteropServices;

namespace NativeGameDataProvider
{
    [ComVisible(true)]
    [Guid("2011FF71-19C8-48f8-827D-4714E3AA6BEA")]
    public interface INativeSoftwareDetector
    {
        bool IsNative(string fullExePath, string windowTitle);
    }

    public interface IGameData
    {
        string Id { get; }
    }

    public interface ModInfoInterface
    {
        string KeyNameProperty
        { get; }

        string ExeNameProperty
        { get; }

        bool UseUpdaterProperty
        { get; }

        string DescriptionProperty
        { get; }

        string UrlProperty
        { get; }
    }
}
