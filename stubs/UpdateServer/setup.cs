// Stand-in for a package's setup program, served by the stand-in update server (packages.xml).
// It does what a package's setup does for the updater: it registers the package under HKLM
// SOFTWARE\velbeLio\Updater\InstalledPackages\<id> with its Version and InstallDir, and exits 0.
// Its file name says which package it installs: <id>_<version>.exe; <id>_<version>_fails.exe
// registers nothing and exits 1. The destination is the /DIR= argument.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

class Setup
{
    static int Main(string[] args)
    {
        string[] name = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location).Split('_');
        if (name.Length > 2 && name[2] == "fails")
            return 1;
        string installDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        foreach (string arg in args)
            if (arg.StartsWith("/DIR=", StringComparison.OrdinalIgnoreCase))
                installDir = arg.Substring(5).Trim('"', ' ');
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\velbeLio\Updater\InstalledPackages\" + name[0]))
        {
            key.SetValue("Version", name[1]);
            key.SetValue("InstallDir", installDir);
        }
        return 0;
    }
}
