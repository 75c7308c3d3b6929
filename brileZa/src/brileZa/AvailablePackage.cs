using System;
using System.Collections.Generic;

namespace brileZa
{
	public enum InstallAdviceType
	{
		NoAdvice,
		AdviceInstall
	}

	/// <summary>
	/// A package offered by the update server's package list.
	/// </summary>
	public class AvailablePackage : BasePackage
	{
		public string DisplayName;
		public string DisplayDescription;
		public Uri SetupURL;
		public Uri EulaUrl;
		public string InstallerSilentFlag = String.Empty;
		public string InstallerDestinationOverrideFlag = String.Empty;
		public InstallAdviceType InstallAdvice;
		/// <summary>Set when an older version of the package is installed.</summary>
		public bool IsUpdate;
		public List<BasePackage> RequiredPackages = new List<BasePackage>();
		/// <summary>Software of others that must be installed, named as the game data provider knows it.</summary>
		public List<BasePackage> RequiredExternalPackages = new List<BasePackage>();

		public AvailablePackage(string packageId, string version)
			: base(packageId, version)
		{
		}

		public AvailablePackage(AvailablePackage package)
			: base(package.PackageID, package.Version)
		{
			DisplayName = package.DisplayName;
			DisplayDescription = package.DisplayDescription;
			SetupURL = package.SetupURL;
			EulaUrl = package.EulaUrl;
			InstallerSilentFlag = package.InstallerSilentFlag;
			InstallerDestinationOverrideFlag = package.InstallerDestinationOverrideFlag;
			InstallAdvice = package.InstallAdvice;
			IsUpdate = package.IsUpdate;
			RequiredPackages = package.RequiredPackages;
			RequiredExternalPackages = package.RequiredExternalPackages;
		}
	}

	/// <summary>
	/// The packages of the update server's package list.
	/// </summary>
	public class AvailablePackageList : List<AvailablePackage>
	{
		public AvailablePackageList(IEnumerable<AvailablePackage> packages)
			: base(packages)
		{
		}

		public AvailablePackage Find(string packageId)
		{
			return Find(new GenericPackageComparer<AvailablePackage>(packageId).compare);
		}

		public AvailablePackage Find(string packageId, string version)
		{
			return Find(new GenericPackageVersionComparer<AvailablePackage>(packageId, version).compare);
		}
	}
}
