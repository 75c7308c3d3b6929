/*
 * Finds signed game data provider assemblies, merges the games they report into one table keyed by
 * game id, and passes monitoring and FXGen requests on. The default constructor scans install
 * folders from the registry plus the current assembly's folder and keeps each verified provider
 * that GameDataAssemblyInterface.Create accepts. The table is rebuilt only by
 * updateGameInterfaces, which the list-taking constructor and EnumerateApplications call.
 * GetGameById only reads the table, so after the default constructor it finds nothing until an
 * enumeration has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Zentevik.velbeLio.Incubator.Utils;
using NativeGameDataProvider;
using System.Runtime.InteropServices;

namespace SoftwareConfigurationPanel
{
  public class SoftwareConfigurationPanelManager
  {
    private IList<GameDataAssemblyInterface> gameDataProviders;
    /// <summary>
    /// Keyed by game id with at most one merged entry per id; it is cleared and refilled on each
    /// updateGameInterfaces call.
    /// </summary>
    Dictionary<string, UIGameInfo> interfaceDictionary = new Dictionary<string, UIGameInfo>();

    public SoftwareConfigurationPanelManager()
    {
      gameDataProviders = new List<GameDataAssemblyInterface>();
      Initialize();
    }

    public SoftwareConfigurationPanelManager(IList<GameDataAssemblyInterface> gameDataProviders)
    {
        this.gameDataProviders = gameDataProviders;
        updateGameInterfaces();
    }

    public IList<GameDataAssemblyInterface> GameDataProviders
    {
        get
        {
            return gameDataProviders;
        }

    }

    [DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
    static extern bool StrongNameSignatureVerificationEx(string wszFilePath, [MarshalAs(UnmanagedType.Bool)] bool fForceVerification,
                                                       [MarshalAs(UnmanagedType.Bool)] ref bool pfWasVerified);
    /// <summary>
    /// Returns null unless the file's strong-name signature passes forced verification and, once
    /// loaded, its public key token matches the given one byte for byte.
    /// </summary>
    private Assembly LoadIfSignedWithPublicKeyToken(string assemblyPath, byte[] publicKeyToken)
    {
      bool wasVerified = false;

      // Check that assembly is verfied 
      if (!StrongNameSignatureVerificationEx(assemblyPath, true, ref wasVerified))
      {
        return null;
      }

      // Loading happens before the token check, so an assembly rejected on its token has still
      // been loaded into the process.
      Assembly assembly = Assembly.LoadFile(assemblyPath);
      byte[] assemblyPublicKeyToken = assembly.GetName().GetPublicKeyToken();

      // Compare assembly public key token with public key token of executing assembly
      if (compareArray(publicKeyToken, assemblyPublicKeyToken))
      {
        return assembly;
      }

      return null;
    }

    /// <summary>
    /// Equal only when the lengths match and every byte matches, checked from the last index down;
    /// e.g. {1,2} vs {1,3} fails at index 1, and two empty arrays are equal.
    /// </summary>
    static private bool compareArray(byte[] array1, byte[] array2)
    {
      int i = array1.Length;
      bool flag = array1.Length == array2.Length;
      while (flag && i-- != 0)
        flag = (array1[i] == array2[i]);
      return flag;
    }

    private void Initialize()
    {
      // Providers must carry the same signer token as this assembly.
      byte[] signerPublicKeyToken = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();

      // Get assembly paths from installed packages information
      List<string> assemblyPaths = new List<string>();
      // Machine-wide paths come first, then per-user, then the current assembly's folder; this
      // order sets provider order and so which entry is stored first in updateGameInterfaces.
      velbeLioPackagesPathFinder.AddInstalledPackagesPaths(Registry.LocalMachine,
        @"SOFTWARE\velbeLio\Updater\InstalledPackages", "InstallDir", assemblyPaths);
      velbeLioPackagesPathFinder.AddInstalledPackagesPaths(Registry.CurrentUser,
        @"SOFTWARE\velbeLio\Updater\InstalledPackages", "InstallDir", assemblyPaths);
      velbeLioPackagesPathFinder.AddCurrentAssemblyPath(assemblyPaths);

      foreach (string assemblyPath in assemblyPaths)
      {
        // Only the top folder is searched, not subfolders.
        string[] fileNames = Directory.GetFiles(assemblyPath, "*DataProvider.dll");
        foreach (string fileName in fileNames)
        {
          Assembly assembly = LoadIfSignedWithPublicKeyToken(fileName, signerPublicKeyToken);
          if (assembly != null)
          {
            // check for native game dataprovider assembly
            GameDataAssemblyInterface gameDataAssemblyInterface = GameDataAssemblyInterface.Create(assembly);
            if (gameDataAssemblyInterface != null)
              gameDataProviders.Add(gameDataAssemblyInterface);
          }
        }
      }
    }

    /// <summary>
    /// Per id, in provider order: the first entry is stored; a later native entry replaces it. A
    /// later non-native entry acts only if the stored one is not native: it overwrites version,
    /// publisher, group and name, then sets update info if it has any, otherwise becomes the
    /// entry's provider. Example: A reports x non-native, B reports x native, so B's entry wins;
    /// with both non-native, A's entry stays but takes B's metadata.
    /// </summary>
    public void updateGameInterfaces()
    {
      interfaceDictionary.Clear();
      foreach (GameDataAssemblyInterface provider in gameDataProviders)
      {
        foreach (GameDataInterface gameData in provider.Enumerate())
        {
          if (!interfaceDictionary.ContainsKey(gameData.Id))
          {
            UIGameInfo info = new UIGameInfo(provider, gameData);                    
            interfaceDictionary.Add(gameData.Id, info);
          }
          else
          {
            if (gameData.IsNative)
            {
              interfaceDictionary[gameData.Id] = new UIGameInfo(provider, gameData);
            }
            else
            {
              // Nativeness of the stored entry is read through GameInterface, which asks its
              // provider again instead of using the cached IsNative flag.
              GameDataInterface gameDataInterface = interfaceDictionary[gameData.Id].GameInterface;

              if (!gameDataInterface.IsNative)
              {
                if (gameData != null)
                {
                  interfaceDictionary[gameData.Id].Version = gameData.Version;
                  interfaceDictionary[gameData.Id].Publisher = gameData.Publisher;
                  interfaceDictionary[gameData.Id].Group = gameData.Group;
                  interfaceDictionary[gameData.Id].FriendlyName = gameData.FriendlyName;
                }

                if (gameData.UpdateInfo != null)
                {
                  GameUpdateInfo updateInfo = gameData.UpdateInfo as GameUpdateInfo;
                  interfaceDictionary[gameData.Id].UpdateInfo = updateInfo;
                }
                else
                {
                  interfaceDictionary[gameData.Id].DataProvider = provider;
                }
              }
            }
          }
        }
      }
    }

    // Enumerate all games supported by velbeLio 
    public IEnumerable<UIGameInfo> EnumerateApplications()
    {
      //Update dictionary
      updateGameInterfaces();

      // Runs lazily: the refresh above happens on the first MoveNext, and rebuilding the table
      // while this loop is consumed makes the enumerator throw InvalidOperationException.
      foreach (UIGameInfo info in interfaceDictionary.Values)
      {
        yield return info;
      }
    }

    public void StartMonitoring(EventHandler evh)
    {
      // Every provider gets the same handler.
      foreach (GameDataAssemblyInterface provider in gameDataProviders)
        provider.StartMonitoring(evh);
    }

    public void StopMonitoring()
    {
      foreach (GameDataAssemblyInterface provider in gameDataProviders)
        provider.StopMonitoring();
    }

    /// <summary>
    /// Asks providers directly rather than the cached table, returning true at the first provider
    /// that reports the id.
    /// </summary>
    public bool IsGameAvailable(string id)
    {

      foreach (GameDataAssemblyInterface provider in gameDataProviders)
      {
        if (provider.IsAvailable(id))
        {
          return true;
        }
      }
      return false; ;
    }
    public UIGameInfo GetGameById(string id)
    {
      try
      {
          // A missing id throws KeyNotFoundException and a null id ArgumentNullException; the
          // catch turns both into null.
          return interfaceDictionary[id];
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Check is FXGEN application avaailable.
    /// </summary>
    /// <returns>True if it present.</returns>
    static public bool IsFxGenAvailable()
    {
      return FXGenController.IsFxGenAvailable();
    }

    /// <summary>
    /// Returns path like C:\Program Files\Zentevik\velbeLio
    /// </summary>
    /// <returns></returns>
    static public string InstallPathForFxGen()
    {
        // Goes two directory levels up from the executable, e.g. C:\A\B\bin\app.exe gives
        // C:\A\B\bin, then C:\A\B.
        string path = Path.GetDirectoryName(FXGenController.GetFxGenExePath());
        return Path.GetDirectoryName(path);
    }

    /// <summary>
    /// Launch FXGen application
    /// </summary>
    public void StartFXGenIfNotRunning()
    {
      FXGenController.StartFXGenIfNotRunning();
    }

    static public bool GetFxGenEnabled()
    {
      return FXGenController.GetFxGenEnabled();
    }

    public void stopFXGen()
    {
      FXGenController.stopFXGen();
    }
    
    static public void SetFxGenEnabled(bool p)
    {
      FXGenController.SetFxGenEnabled(p);
    }

 }
}
