/*
 * Describes the media player from a registry key's "Installation Directory" value. Unlike
 * StandardGameData, the native flag and the update info are passed in by the caller rather than
 * derived. The profile offers light effects only, and the update info never affects which profile
 * is chosen. Name, publisher and version come from the executable's version resource, with fixed
 * fallbacks when reading it fails.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using NativeGameDataProvider.XMLData;
using System.Diagnostics;

namespace NativeGameDataProvider
{
    class WMPData : IGameData
    {
        /// <summary>
        /// Shared by every instance. LightEffects enables only the "light" effect.
        /// </summary>
        static NativeGameProfile LightEffects = new NativeGameProfile("light");
        static NativeGameProfile NoEffects = new NativeGameProfile();

        protected RegistryKey Key;
        protected bool isNative;
        protected object gameUpdateInfo;

        public WMPData(RegistryKey key, bool isNative, GameUpdateInfo gameUpdateInfo)
        {
            Key = key;
            this.isNative = isNative;
            this.gameUpdateInfo = gameUpdateInfo;
        }
        #region IGameData Members

        public DateTime Date
        {
            get 
            {
                return DateTime.Now;
            }
        }

        public string Group
        {
            get 
            {
                return "media players";
            }
        }

        public string FriendlyName
        {
            get 
            {
                try
                {
                    // Falls back to a fixed name when Id throws or the version resource cannot be
                    // read.
                    return FileVersionInfo.GetVersionInfo(Id).FileDescription;
                }
                catch
                {
                    return "Windows Media Player";
                }
            }
        }

        public object SelectedProfile
        {
            get
            {
                // Only isNative matters here. The update info, unlike in StandardGameData, does
                // not switch effects on.
                if(isNative)
                    return LightEffects;
                else 
                    return NoEffects;
            }
        }
        public virtual string Id
        {
            get
            {
                // A missing value throws. An empty value makes Path.Combine return the bare
                // "wmplayer.exe", a relative path.
                string sLoc = (string)Key.GetValue("Installation Directory");
                if (sLoc != null)
                    return Path.Combine(sLoc, "wmplayer.exe").ToLower();
                throw new Exception("No Installation Directory found for: wmplayer.exe");
            }
        }

        public string Tooltip
        {
            get
            {
                return "Audio FxGen generates light effects for audio only";
            }
        }
        /// <summary>
        /// Same caching as in StandardGameData: icons are keyed by full path, and -1 is returned on
        /// failure. Id is read outside the try block, so its exception propagates.
        /// </summary>
        public int IconIndex(ImageList imageList)
        {
            string fullPath = Id;
            try
            {
                if (!imageList.Images.ContainsKey(fullPath))
                {
                    using(Icon iconForFile = Icon.ExtractAssociatedIcon(fullPath))
                    if (iconForFile != null)
                    {
                        imageList.Images.Add(fullPath, iconForFile);
                        return imageList.Images.IndexOfKey(fullPath);
                    }
                }
                else
                    return imageList.Images.IndexOfKey(fullPath);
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
                    // Any failure reading the file, including from Id, returns a fixed publisher
                    // name instead.
                    return FileVersionInfo.GetVersionInfo(Id).CompanyName;
                }
                catch
                {
                    return "Microsoft";
                }
            }
        }
        public virtual string Version
        {
            get
            {
                try
                {
                    // Any failure reading the file returns null.
                    return FileVersionInfo.GetVersionInfo(Id).ProductVersion;
                }
                catch
                {
                    return null;
                }
            }
        }
        public Icon Icon
        {
            get
            {
                // Not guarded: this throws when Id throws or the file is missing.
                return Icon.ExtractAssociatedIcon(Id);
            }
        }

        public IEnumerable<object> EnumerateProfiles()
        {
            yield break;
        }
        public bool IsNative
        {
            get { return isNative; }
        }

        public object UpdateInfo
        {
            get { return gameUpdateInfo; }
        }
        #endregion
    }
}
