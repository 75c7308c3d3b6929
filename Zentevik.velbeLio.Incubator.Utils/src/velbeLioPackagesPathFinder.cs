using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Reflection;
using System.IO;
using Zentevik.velbeLio.Incubator.Utils;

namespace Zentevik.velbeLio.Incubator.Utils
{
    /// <summary>
    /// Class used to locate packages installed in the machine, giving
    /// preference to assemblies residing in the same folder of this 
    /// executable.
    /// </summary>
    public class velbeLioPackagesPathFinder
    {
        /// <summary>
        /// Default name of the registry key containing the list of all installed packages
        /// </summary>
        public const string DefaultInstalledPackagesKeyname = @"SOFTWARE\velbeLio\Updater\InstalledPackages";

        /// <summary>
        /// Default name of the registry value containing the package installation directory
        /// </summary>
        public const string DefaultInstallDirValueName = @"InstallDir";

        /// <summary>
        /// Adds the folder where this currently executable resides to the specified path list.
        /// </summary>
        public static void AddCurrentAssemblyPath(IList<string> pathList)
        {
            // Location is empty for assemblies loaded from a byte array, so GetDirectoryName may
            // return null or empty here, which the check below filters out.
            string curFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Prevent having two paths to the current folder, 
            // e.g. VelbeLioService, Amlo's plug-ins
            if (!string.IsNullOrEmpty(curFolder) && !pathList.Contains(curFolder))
            {
                // Duplicates are detected with case-sensitive list comparison, so the same folder
                // written with different letter case is added twice.
                pathList.Add(curFolder);
            }
        }

        /// <summary>
        /// Adds the installed packages paths to the given path list.
        /// </summary>
        /// <param name="baseKey">The base key to use for lookup.</param>
        /// <param name="installedPackagesKeyName">The installed packages key to use for lookup.</param>
        /// <param name="installDirValueName">The install dir value name to use for lookup.</param>
        /// <param name="pathList">The list of paths to append the found path to.</param>
        public static void AddInstalledPackagesPaths(RegistryKey baseKey, string installedPackagesKeyName, string installDirValueName, IList<string> pathList)
        {
            // The key is opened read-only; each key is closed once read.
            RegistryKey packagesKey = baseKey.OpenSubKey(installedPackagesKeyName);
            if (packagesKey != null)
            {
                string[] subKeysPath = packagesKey.GetSubKeyNames();
                // Each package is read separately, so one unreadable subkey skips only that
                // package.
                foreach (string subkeyPath in subKeysPath)
                {
                    try
                    {
                        RegistryKey subkey = packagesKey.OpenSubKey(subkeyPath);
                        // Non-string values are dropped by the "as" cast. A package with a missing
                        // value makes subkey null, and the resulting exception is caught below.
                        string installDir = subkey.GetValue(installDirValueName) as string;
                        subkey.Close();
                        if (!string.IsNullOrEmpty(installDir) && !pathList.Contains(installDir))
                        {
                            // The list keeps insertion order, so paths added earlier, such as the
                            // current assembly folder, come before package folders.
                            pathList.Add(installDir);
                        }
                    }
                    catch (Exception)
                    {
                        // Ignore, trying to read from system-wide sections we are probably
                        // using the wrong registry lookup hive because of this plugin's
                        // bitness.
                    }
                }
                packagesKey.Close();
            }
        }
    }
}
