/*
 * Describes an installed program from its Uninstall registry key and the Standard entry that
 * located it. The constructor decides whether the program is native and which update info applies.
 * Id builds the lowercase executable path from registry values, and Tooltip, IconIndex, Icon,
 * Publisher and Version are all derived from it. SelectedProfile chooses between the shared
 * all-effects and no-effects profiles.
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
    class StandardGameData : IGameData
    {
        /// <summary>
        /// Shared by every instance, so the same profile object is returned for every game.
        /// </summary>
        static NativeGameProfile AllEffects = new NativeGameProfile("light","fan","rumble");
        static NativeGameProfile NoEffects = new NativeGameProfile();

        protected RegistryKey Key;
        protected Standard parent;
        protected object gameUpdateInfo;
        protected bool isNative = false;

        public StandardGameData(Standard parent, RegistryKey key)
        {
            Key = key;
            this.parent = parent;
            this.isNative = parent.IsNative;
            if (parent.ModGameData != null)
            {
                // If a mod entry exists but its Open returns null, the game counts as native and
                // keeps no update info. Otherwise the update info is the opened object when it is
                // a GameUpdateInfo, and null when it is not.
                IGameData iParent = parent.ModGameData.Open();
                if (iParent == null)
                {
                    isNative = true;
                    return;
                }
                gameUpdateInfo = iParent as GameUpdateInfo;
            }
            else
                gameUpdateInfo = null;
        }
        #region IGameData Members

        public DateTime Date
        {
            get 
            {
                // No stored date is read; each access returns the current time.
                return DateTime.Now;
            }
        }

        public virtual string Group
        {
            get 
            {
                return "Games";
            }
        }

        public virtual string FriendlyName
        {
            get 
            {
                return (string)Key.GetValue("DisplayName", string.Empty);
            }
        }

        public object SelectedProfile
        {
            get
            {
                // Full effects when the game is native, or when its mod is reported as installed.
                if (isNative || (gameUpdateInfo != null && ((GameUpdateInfo)gameUpdateInfo).Installed))
                    return AllEffects;
                else
                    return NoEffects;
            }
        }
        public virtual string Id
        {
            get 
            {
                string sLoc = (string)Key.GetValue("InstallLocation");
                string sDir = (string)Key.GetValue("InstallDir");
                // Fallback order is InstallLocation, then InstallDir, then the directory of the
                // UninstallString. An empty value counts as missing.
                if (string.IsNullOrEmpty(sLoc))
                {
                    if (!string.IsNullOrEmpty(sDir))
                        return Path.Combine(sDir, parent.ExeName).ToLower();
                    sLoc = (string)Key.GetValue("UninstallString");
                    if (sLoc != null)
                        sLoc = Path.GetDirectoryName(sLoc.Trim('"')); // Remove quotes, if any.
                }
                if(!string.IsNullOrEmpty(sLoc))
                    return Path.Combine(sLoc, parent.ExeName).ToLower();
                throw new Exception("No InstallLocation found for: "+ parent.ExeName);
            }
        }

        public string Tooltip
        {
            get
            {
                return Id;
            }
        }

        /// <summary>
        /// Caches each icon in imageList under its full path, so repeated calls reuse the same
        /// index. Returns -1 when extraction throws or yields nothing. Id is read before the try
        /// block, so an exception from Id is not caught here.
        /// </summary>
        public virtual int IconIndex(ImageList imageList)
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
                    // The registry value is preferred, and the file's company name is the
                    // fallback. Any exception, including one from Id or from reading the file,
                    // gives null.
                    object pub = Key.GetValue("Publisher", null);
                    return pub == null
                        ? FileVersionInfo.GetVersionInfo(Id).CompanyName // Use this one if it is missing
                        : (string)pub;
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
                    // Same pattern as Publisher: DisplayVersion from the registry first, then the
                    // file's product version, and null on any exception.
                    object pub = Key.GetValue("DisplayVersion", null);
                    return pub == null
                        ? FileVersionInfo.GetVersionInfo(Id).ProductVersion // Use this one if it is missing
                        : (string)pub;
                }
                catch
                {
                    return null;
                }
            }
        }

        public virtual Icon Icon
        {
            get
            {
                // Not guarded: this throws if Id throws or if the file does not exist.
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
