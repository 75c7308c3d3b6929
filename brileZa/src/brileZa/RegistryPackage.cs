using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace brileZa
{
	/// <summary>
	/// A package recorded in the registry: a subkey named by its id with a Version value.
	/// </summary>
	public class RegistryPackage : BasePackage
	{
		public RegistryPackage(string packageId, string version)
			: base(packageId, version)
		{
		}
	}

	/// <summary>
	/// The packages recorded under a registry key (installed ones, refused ones): a subkey per
	/// package id with its Version. Add and Remove write to the key.
	/// </summary>
	public class RegistryPackageList : List<RegistryPackage>
	{
		RegistryKey m_Root;
		string m_KeyName;

		public RegistryPackageList(RegistryKey root, string keyName)
		{
			m_Root = root;
			m_KeyName = keyName;
			using (RegistryKey key = root.OpenSubKey(keyName))
			{
				if (key == null)
				{
					return;
				}
				foreach (string packageId in key.GetSubKeyNames())
				{
					using (RegistryKey packageKey = key.OpenSubKey(packageId))
					{
						base.Add(new RegistryPackage(packageId, packageKey.GetValue("Version", "0") as string));
					}
				}
			}
		}

		/// <summary>
		/// Registry key names ignore case, and so does the id here.
		/// </summary>
		public RegistryPackage Find(string packageId)
		{
			return Find(delegate(RegistryPackage item) { return string.Equals(item.PackageID, packageId, StringComparison.OrdinalIgnoreCase); });
		}

		public RegistryPackage Find(string packageId, string version)
		{
			return Find(delegate(RegistryPackage item) { return string.Equals(item.PackageID, packageId, StringComparison.OrdinalIgnoreCase) && item.Version == version; });
		}

		public new void Add(RegistryPackage package)
		{
			base.Add(package);
			using (RegistryKey key = m_Root.CreateSubKey(m_KeyName + "\\" + package.PackageID))
			{
				key.SetValue("Version", package.Version);
			}
		}

		/// <summary>
		/// Removing null (a package that Find did not find) does nothing.
		/// </summary>
		public new void Remove(RegistryPackage package)
		{
			if (package != null && base.Remove(package))
			{
				m_Root.DeleteSubKeyTree(m_KeyName + "\\" + package.PackageID, false);
			}
		}
	}
}
