/*
 * Gives callers the games found by NativeGameScanner and can watch the uninstall registry keys for
 * changes. Enumerate opens each scanned entry lazily, and entries whose Open returns null come
 * through as null items. Monitoring watches both the native Uninstall key and its Wow6432Node
 * twin. The second monitor is optional: a failure to create or start it leaves it null.
 * StopMonitoring disposes whichever monitors exist and clears them, so calling it again does
 * nothing.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace NativeGameDataProvider
{
    public class GameDataProvider
    {
        NativeGameScanner scanner = new NativeGameScanner();
        PlatformCS.RegistryMonitor registryMonitor;
        PlatformCS.RegistryMonitor registryWow6432Monitor;

        public IEnumerable<object> Enumerate()
        {
            var gameInfo = scanner.GetAvailableGames();
            foreach (var pair in gameInfo)
            {
                // Each enumeration calls Open again, so the items are created fresh each time.
                yield return pair.Value.Open();
            }
        }

        public void StartMonitoring(EventHandler gameDataChangedHandler)
        {
            registryMonitor = new PlatformCS.RegistryMonitor(
                PlatformCS.RegistryMonitor.HKEY_LOCAL_MACHINE, 
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", 
                true, 
                PlatformCS.RegistryMonitor.MonitorOptions.AddingDeletingKeys); 
            registryMonitor.RegistryChanged = gameDataChangedHandler;
            registryMonitor.Start();

            // Only the Wow6432Node monitor is guarded. If the first monitor fails, the exception
            // reaches the caller.
            try
            {
                registryWow6432Monitor = new PlatformCS.RegistryMonitor(
                PlatformCS.RegistryMonitor.HKEY_LOCAL_MACHINE,
                @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\",
                true,
                PlatformCS.RegistryMonitor.MonitorOptions.AddingDeletingKeys);
                registryWow6432Monitor.RegistryChanged = gameDataChangedHandler;
                registryWow6432Monitor.Start();
            }
            catch
            {
                registryWow6432Monitor = null;
            }
        }

        public void StopMonitoring()
        {
            if (registryMonitor != null)
            {
                registryMonitor.Dispose();
                registryMonitor = null;
            }

            if (registryWow6432Monitor != null)
            {
                registryWow6432Monitor.Dispose();
                registryWow6432Monitor = null;
            }
        }

        public object GetGameById(string id)
        {
            return scanner.GetGameById(id);
        }

        public bool IsAvailable(string id)
        {
            return scanner.IsAvailable(id);
        }
    }    
}
