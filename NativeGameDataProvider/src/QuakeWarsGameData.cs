/*
 * Derives the game id from the folder of the entry's UninstallString joined with the configured
 * ExeName, in lower case.
 */
using Microsoft.Win32;
using System;
using System.IO;
using NativeGameDataProvider.XMLData;
using System.Windows.Forms;

namespace NativeGameDataProvider
{
	class QuakeWarsGameData : StandardGameData
	{
		public QuakeWarsGameData(XMLData.QuakeWars parent, RegistryKey key, bool isNative) : base(parent, key)
		{
		}

		public override string Id
		{
			get {
				string exe = (string)Key.GetValue("UninstallString");
				string directory = Path.GetDirectoryName(exe);
				return Path.Combine(directory, parent.ExeName).ToLower();
			}
		}
	}
}
