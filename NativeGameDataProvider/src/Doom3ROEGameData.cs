/*
 * Supplies game entries whose id or icon is taken from registry values or paths relative to the id
 * instead of the standard lookup. NullSoftGameData builds its id from the entry's DisplayIcon
 * value. Doom3ROEGameData keeps the standard id but loads its icon from an .ico file beside it,
 * and caches it in the shared ImageList.
 */
using Microsoft.Win32;
using System;
using System.Drawing;
using System.IO;

using NativeGameDataProvider.XMLData;
using System.Windows.Forms;

namespace NativeGameDataProvider
{
    class NullSoftGameData : StandardGameData
    {
        public NullSoftGameData(XMLData.NullSoft parent, RegistryKey key, bool isNative) : base(parent, key)
        {
            
        }

        public override string Id
        {
            // A missing DisplayIcon value yields an empty id rather than null.
            get { return ((string)Key.GetValue(@"DisplayIcon", string.Empty)).ToLower(); }
        }
    }

    /// <summary>
    /// Doom3 uses the d3roe.ico in the d3xp directory for its icon.
    /// </summary>
    class Doom3ROEGameData : StandardGameData
    {
        public Doom3ROEGameData(XMLData.Doom3ROE parent, RegistryKey key, bool isNative) : base(parent,key) { }

        public override Icon Icon
        {
            get
            {
                // For an id of c:\games\doom3\doom3.exe this gives c:\games\doom3, so the icon is
                // read from c:\games\doom3\d3xp\d3roe.ico.
                var path = Path.GetDirectoryName(Id);
                var dll = Path.Combine(path, @"d3xp\d3roe.ico");
                return Icon.ExtractAssociatedIcon(dll);
            }
        }

        /// <summary>
        /// The full .ico path is the ImageList key, so each game sharing that file loads it once.
        /// Any exception or a null icon returns -1.
        /// </summary>
        public override int IconIndex(ImageList imageList)
        {
            var path = Path.GetDirectoryName(Id);
            var dll = Path.Combine(path, @"d3xp\d3roe.ico");
            try
            {
                if (!imageList.Images.ContainsKey(dll))
                {
                    using (var icon = Icon.ExtractAssociatedIcon(dll))
                    {
                        if (icon != null)
                        {
                            imageList.Images.Add(dll, icon);
                            return imageList.Images.IndexOfKey(dll);
                        }
                    }
                }
                else
                    return imageList.Images.IndexOfKey(dll);
            }
            catch (Exception)
            {
            }

            return -1;
        }
    }
}
