/*
 * Keeps per-user registry records of executables that were not installed in a recognized way, so
 * they can still be listed as games. Each record is a subkey named by a hash of the lowercased
 * path and holds the path and a friendly name. Store writes a record, Contains checks for one,
 * Enumerate yields one object per subkey, and Open turns a record into read-only game data,
 * dropping the record once its file is gone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace NativeGameDataProvider
{
    class NotInstalledProperly : XMLData.BaseData
    {
        /// <summary>
        /// Hashes the path the same way Store does, so a lookup matches whatever the letter case.
        /// </summary>
        public static bool Contains(string fullExePath)
        {
            using (var key = CurrentUser.OpenSubKey(RegistryLocation + HashPath(fullExePath)))
            {
                return key != null;
            }
        }
        
        const string RegistryLocation = @"Software\velbeLio\ControlPanel\";
        private string fullExePath;
        string hash;

        public string FriendlyName;

        /// <summary>
        /// MD5 of the lowercased UTF-8 path, written byte by byte in hex without zero padding: byte
        /// 0x0A adds "a" and 0xFF adds "ff". Names therefore run from 16 to 32 characters and must
        /// always come from this method.
        /// </summary>
        private static string HashPath(string path)
        {
            var md5 = MD5.Create();
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(path.ToLower()));
            var hashString = new StringBuilder(hash.Length * 2);
            foreach (byte c in hash)   // convert to hex
                hashString.Append(Convert.ToString(c, 16));
            return hashString.ToString();
        }
        
        public string FullExePath
        {
            // Setting the path also recomputes the hash that Open uses to find the record.
            set
            {
                fullExePath = value;
                hash = HashPath(value);
            }
            get
            {
                return fullExePath;
            }
        }
        public NotInstalledProperly()
        {
        }

        /// <summary>
        /// Enumerate uses this with an existing subkey name. FullExePath stays unset, so such
        /// objects can Open but not Store.
        /// </summary>
        protected NotInstalledProperly(string hash)
        {
            this.hash = hash;
        }

        public void Store()
        {
            // Requires FullExePath. CreateSubKey opens the record if it already exists, so storing
            // the same path again overwrites its values instead of adding a record.
            using (RegistryKey key = CurrentUser.CreateSubKey(RegistryLocation + HashPath(FullExePath)))
            {
                // potential edge case: value is killed by something else after our Create()
                key.SetValue("ExePath", FullExePath.ToLower(), RegistryValueKind.String);
                key.SetValue("FriendlyName", FriendlyName, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Game entry read live from one record's registry key, which it keeps open; its identity,
        /// tooltip and icon all come from the stored path.
        /// </summary>
        private class GameData : IGameData
        {
            static NativeGameProfile AllEffects = new NativeGameProfile(new string[] { "light", "fan", "rumble" });

            protected RegistryKey Key;

            public GameData(RegistryKey key)
            {
                Key = key;
            }

            public virtual string Id
            {
                get
                {
                    return ((string)Key.GetValue("ExePath")).ToLower();
                }
            }

            public DateTime Date
            {
                get { return DateTime.Now; }
            }

            public string Group
            {
                get { return "Games"; }
            }

            public string FriendlyName
            {
                get { return (string)Key.GetValue("FriendlyName", String.Empty); }
            }

            public object SelectedProfile
            {
                get { return AllEffects; }
            }

            public string Tooltip
            {
                get { return Id; }
            }

            public int IconIndex(System.Windows.Forms.ImageList imageList)
            {
                // The path doubles as the image list key, so each executable's icon is extracted
                // once and later calls reuse its index; -1 means no icon could be obtained.
                string key = Id;
                try
                {
                    if (!imageList.Images.ContainsKey(key))
                    {
                        using (var icon = System.Drawing.Icon.ExtractAssociatedIcon(key))
                        {
                            if (icon != null)
                            {
                                imageList.Images.Add(key, icon);
                                return imageList.Images.IndexOfKey(key);
                            }
                        }
                    }
                    else
                    {
                        return imageList.Images.IndexOfKey(key);
                    }
                }
                catch (Exception)
                {
                }

                return -1;
            }

            public virtual string Publisher
            {
                get
                {
                    try
                    {
                        // A Publisher value in the record wins; otherwise the file's version
                        // resource is read, and any failure, such as a missing file, gives null.
                        return (string)Key.GetValue("Publisher", null)
                            ?? FileVersionInfo.GetVersionInfo(Id).CompanyName;
                    }
                    catch
                    {
                        return null;
                    }
                }
            }

            public virtual string Version
            {
                get
                {
                    try
                    {
                        return (string)Key.GetValue("DisplayVersion", null)
                            ?? FileVersionInfo.GetVersionInfo(Id).ProductVersion;
                    }
                    catch
                    {
                        return null;
                    }
                }
            }

            public System.Drawing.Icon Icon
            {
                get { return System.Drawing.Icon.ExtractAssociatedIcon(Id); }
            }

            public IEnumerable<object> EnumerateProfiles()
            {
                yield break;    // no support yet
            }

            public bool IsNative
            {
                get { return false; }
            }


			protected object gameUpdateInfo;
			public object GameUpdateInfo
			{
			    get { return gameUpdateInfo; }
			    set { gameUpdateInfo = value; }
			}
        }

        public override IGameData Open()
        {
            // Returns null when no record exists. The opened key is handed to the game data and
            // stays open while that data is in use.
            RegistryKey key = CurrentUser.OpenSubKey(RegistryLocation + hash);
            if (key == null)
                return null;

            var gamedata = new GameData(key);

            if (File.Exists(gamedata.Id))
                return gamedata;

            // The file is gone, so the key is closed before its stale record is removed, and
            // nothing is returned.
            key.Close();
            CurrentUser.DeleteSubKeyTree(RegistryLocation + hash);
            return null;
        }

        public static IEnumerable<XMLData.BaseData> Enumerate()
        {
            // Lazy: the parent key stays open until enumeration ends, and each subkey name is
            // passed through as the hash.
            using (var xml = CurrentUser.OpenSubKey(RegistryLocation))
                if (xml != null)
                    foreach (var item in xml.GetSubKeyNames())
                        yield return new NotInstalledProperly(item);
        }
    }
}
