/*
 * Presents a screensaver entry found under the uninstall keys. The group, publisher and version
 * are fixed values. The name and id come from the configured ExeName, and the icon is read from
 * the file at the id.
 */
using Microsoft.Win32;
using System;
using System.Drawing;

using NativeGameDataProvider.XMLData;

namespace NativeGameDataProvider
{
    class NativeScreensaverData : StandardGameData
    {
        public NativeScreensaverData(XMLData.NativeScreensaver parent, RegistryKey key, bool isNative) : base(parent, key)
        {
            
        }

        public override string Group
        {
            get
            {
                return "Screensavers";
            }
        }

        public override string FriendlyName
        {
            get
            {
                // For C:\Windows\System32\Ribbons.scr this keeps Ribbons.scr, then removing ".scr"
                // gives Ribbons. A name without a backslash is kept whole, because -1 + 1 is 0.
                string fileName = parent.ExeName.Substring(parent.ExeName.LastIndexOf('\\') + 1);
                fileName = fileName.Replace(".scr", "");
                return fileName;
            }
        }

        public override string Id
        {
            // The id is the lower-cased screensaver path, which Icon also uses as a file path.
            get { return parent.ExeName.ToLower(); }
        }

        public override string Publisher
        {
            get
            {
                return "Lumenworks Company";
            }
        }

        public override string Version
        {
            get
            {
                return "1.0.0";
            }
        }

        public override Icon Icon
        {
            get
            {
                return Icon.ExtractAssociatedIcon(this.Id);
            }
        }
    }
}
