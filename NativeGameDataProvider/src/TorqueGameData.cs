/*
 * Describes a game whose id is built from the uninstall command's folder and the configured
 * ExeName, with a fixed publisher string. Version, icon and the ImageList index are all read from
 * the executable, found by swapping ".bin" for ".exe" in the id.
 */
using Microsoft.Win32;
using NativeGameDataProvider.XMLData;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace NativeGameDataProvider
{
    class TorqueGameData : StandardGameData
    {
        public TorqueGameData(XMLData.Torque parent, RegistryKey key, bool isNative) : base(parent, key) { }

        public override string Id
        {
            get 
            {
                var cmd = (string)Key.GetValue("UninstallString");
                var last = cmd.LastIndexOf('\\');
                // A command with no backslash gives an empty id.
                if (last < 0) return "";

                var directory = Path.GetDirectoryName(cmd.Substring(0, last + 1));
                return Path.Combine(directory, parent.ExeName).ToLower();
            }
        }

        public override string Publisher
        {
            get
            {
                return "Invictus Games Ltd.";
            }
        }

        public override string Version
        {
            get
            {
                // Replace changes every ".bin" in the path, not only the extension.
                var id = Id.Replace(@".bin", @".exe");
                return FileVersionInfo.GetVersionInfo(id).ProductVersion;
            }
        }

        /// <summary>
        /// The executable path is the ImageList key, so the icon is loaded once. Any exception or a
        /// null icon returns -1.
        /// </summary>
        public override int IconIndex(ImageList imageList)
        {
            var path = Id.Replace(@".bin", @".exe");
            try
            {
                if (!imageList.Images.ContainsKey(path))
                {
                    using (var icon = Icon.ExtractAssociatedIcon(path))
                    {
                        if (icon != null)
                        {
                            imageList.Images.Add(path, icon);
                            return imageList.Images.IndexOfKey(path);
                        }
                    }
                }
                else
                    return imageList.Images.IndexOfKey(path);
            }
            catch (Exception)
            {
            }
            return -1;
        }

        public override System.Drawing.Icon Icon
        {
            get
            {
                return System.Drawing.Icon.ExtractAssociatedIcon(this.Id.Replace(@".bin", @".exe"));
            }
        }
    }
}
