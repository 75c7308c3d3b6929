using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using brileZa;
using Microsoft.Win32;
using syroVan;
using Zentevik.velbeLio.Incubator.Utils;

namespace velbeLioUpdater
{
	public static class Program
	{
		public const string InstalledPackagesKey = @"SOFTWARE\velbeLio\Updater\InstalledPackages";
		public const string RefusedPackagesKey = @"SOFTWARE\velbeLio\Updater\RefusedPackages";

		/// <summary>
		/// velbeLioUpdater.exe [/checkedPackages id ...]: offers the packages of the package list
		/// that the setting PackageListUrl names (relative to the program's folder, or an address).
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Uri packageList = new Uri(new Uri(Application.StartupPath + Path.DirectorySeparatorChar), ConfigurationManager.AppSettings["PackageListUrl"]);
			using (TemporaryPath downloadFolder = new TemporaryPath())
			{
				Application.Run(new UpdaterForm(CreateManager(args, packageList, downloadFolder.PathName)));
			}
		}

		/// <summary>
		/// Joins the updater: installed packages from HKLM, refused ones from HKCU, the available
		/// ones from the package list, and a committer that downloads into downloadFolder.
		/// </summary>
		public static UpdaterUIManager CreateManager(string[] args, Uri packageList, string downloadFolder)
		{
			List<string> checkedPackages = new List<string>();
			for (int i = 0; i < args.Length; i++)
			{
				if (string.Compare(args[i], "/checkedPackages", true) == 0)
				{
					while (i + 1 < args.Length && !args[i + 1].StartsWith("/"))
					{
						checkedPackages.Add(args[++i]);
					}
				}
			}
			RegistryPackageList installed = new RegistryPackageList(Registry.LocalMachine, InstalledPackagesKey);
			RegistryPackageList refused = new RegistryPackageList(Registry.CurrentUser, RefusedPackagesKey);
			PackageListCommitter committer = new PackageListCommitter(new PackageInstaller(), new FileDownloader(downloadFolder));
			UpdaterUIManager manager = new UpdaterUIManager(committer, refused, installed, ReadPackageList(packageList), checkedPackages, new EulaDialogFactory(), new ProgressDialogFactory());
			manager.DownloadPath = downloadFolder;
			return manager;
		}

		/// <summary>
		/// Reads the package list: a Package element per package, with its setup and licence
		/// addresses relative to the list.
		/// </summary>
		public static AvailablePackageList ReadPackageList(Uri packageList)
		{
			XmlDocument document = new XmlDocument();
			document.Load(packageList.AbsoluteUri);
			List<AvailablePackage> packages = new List<AvailablePackage>();
			foreach (XmlElement element in document.DocumentElement.SelectNodes("Package"))
			{
				AvailablePackage package = new AvailablePackage(element.GetAttribute("id"), element.GetAttribute("version"));
				package.DisplayName = element.GetAttribute("name");
				package.DisplayDescription = element.GetAttribute("description");
				package.SetupURL = new Uri(packageList, element.GetAttribute("setup"));
				package.EulaUrl = new Uri(packageList, element.GetAttribute("eula"));
				package.InstallerSilentFlag = element.GetAttribute("silentFlag");
				package.InstallerDestinationOverrideFlag = element.GetAttribute("destinationFlag");
				if (element.GetAttribute("advice") == "install")
				{
					package.InstallAdvice = InstallAdviceType.AdviceInstall;
				}
				foreach (XmlElement required in element.SelectNodes("Requires"))
				{
					package.RequiredPackages.Add(new BasePackage(required.GetAttribute("id"), required.GetAttribute("version")));
				}
				foreach (XmlElement required in element.SelectNodes("RequiresExternal"))
				{
					package.RequiredExternalPackages.Add(new BasePackage(required.GetAttribute("name"), required.GetAttribute("version")));
				}
				packages.Add(package);
			}
			return new AvailablePackageList(packages);
		}
	}
}
