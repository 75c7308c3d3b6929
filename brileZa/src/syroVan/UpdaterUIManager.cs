/*
 * Builds the list of package updates offered to the user and drives the install flow behind it.
 * The constructor compares available packages with the installed and refused registry lists. It
 * keeps only packages whose requirements can be met and preselects the requested or advised ones;
 * a newer control panel package is offered on its own. Selection changes spread through
 * requirements and dependants. Install downloads the EULAs and shows each one for acceptance.
 * Commit then orders the accepted packages with requirements first and hands them to the
 * committer, whose callbacks close the progress dialog and raise OnInstallDone.
 */
using System;
using System.Collections.Generic;
using brileZa;
using System.Collections;
using System.Windows.Forms;

namespace syroVan
{
	public class UpdaterUIManager
	{
		/// <summary>
		/// Reported through OnInstallDone: None on a successful commit, EulasNotAccepted when any
		/// downloaded EULA is declined, DownloadFailed for download or EULA-step errors, and
		/// InstallFailed when the committer returns an error string.
		/// </summary>
		public enum ErrorType
		{
			None = 0,
			EulasNotAccepted = 1,
			DownloadFailed = 2,
            InstallFailed = 3
		};

		public delegate void StateChangedEventHandler();
		public event StateChangedEventHandler OnStateChanged;
		public delegate void InstallDoneHandler(ErrorType error, string errorMessage);
		public event InstallDoneHandler OnInstallDone;

		const string m_ControlPanelPackageId = "{93F00A69-865C-4FEE-AB52-EF2312A28252}";

		UIPackageItemList m_UIPackageList = new UIPackageItemList();

		IPackageListCommitter m_PackageCommitter;
		RegistryPackageList m_RefusedList;
		RegistryPackageList m_InstalledList;
		AvailablePackageList m_AvailableList;
		/// <summary>
		/// Set by Commit and cleared in the completion paths; while it is set, installing and
		/// closing are blocked and cancel goes to the committer rather than the downloader.
		/// </summary>
		bool m_CommitInProgress = false;
		IEULADialogFactory m_EULADialogFactory;
		IProgressDialogFactory m_ProgressDialogFactory;
        NativeGameDataProvider.NativeGameScanner nativeGameScanner = new NativeGameDataProvider.NativeGameScanner();
		FileDownloader m_DownLoader;

		/// <summary>
		/// Passed to FileDownloader in Install, so it must be set before Install is called.
		/// </summary>
		public string DownloadPath;
		
		public bool CanInstall
		{
			get
			{
				// Installing also needs at least one selected item in the UI list.
				return !m_CommitInProgress && (getNumberOfSelectedPackages() > 0);
			}
		}

		public bool CanClose
		{
			get
			{
				return !m_CommitInProgress;
			}
		}

		/// <summary>
		/// With installPackages false, Commit only records unselected items as refused; nothing is
		/// installed.
		/// </summary>
		public void Close()
		{
			Commit(false, null);
		}

		public UIPackageItemList GetUiPackageList()
		{
			return m_UIPackageList;
		}

		private int getNumberOfSelectedPackages()
		{
			int packageCount = 0;
			foreach (UIPackageItem item in m_UIPackageList)
			{
				if (item.IsSelected)
				{
					packageCount++;
				}
			}
			return packageCount;
		}

		/// <summary>
		/// Delegates with an empty list, so the only preselection comes from install advice.
		/// </summary>
		public UpdaterUIManager(IPackageListCommitter packageCommitter, RegistryPackageList refused, RegistryPackageList installed, AvailablePackageList available, IEULADialogFactory eulaDialogFactory, IProgressDialogFactory progressDialogFactory)
            : this(packageCommitter, refused, installed, available, new List<string>(), eulaDialogFactory, progressDialogFactory)
		{
		}

		public UpdaterUIManager(IPackageListCommitter packageCommitter, RegistryPackageList refused, RegistryPackageList installed, AvailablePackageList available, List<string> initiallyCheckedPackages,  IEULADialogFactory eulaDialogFactory, IProgressDialogFactory progressDialogFactory)
		{
			m_EULADialogFactory = eulaDialogFactory;
			m_ProgressDialogFactory = progressDialogFactory;
			m_PackageCommitter = packageCommitter;
			m_RefusedList = refused;
			m_InstalledList = installed;
			m_AvailableList = available;

			// First check if the Control Panel is new and should be updated.
			// This will not check for other installed packages
			var registeredControlPanelPackage = m_InstalledList.Find(m_ControlPanelPackageId);
			var availableControlPanelPackage = m_AvailableList.Find(m_ControlPanelPackageId);

			if (availableControlPanelPackage != null)
			{
				if (registeredControlPanelPackage == null ||
				    availableControlPanelPackage.IsNewerVersionThan(registeredControlPanelPackage))
				{
					m_UIPackageList.Add(new UIPackageItem(availableControlPanelPackage, true));
					// Narrowing the available list to this one package means the counts,
					// requirement lookups and Commit all see only it. The return skips every other
					// package and the required-selection pass.
					m_AvailableList = new AvailablePackageList(new AvailablePackage[] { availableControlPanelPackage });
					return;
				}
			}

            foreach (AvailablePackage package in m_AvailableList)
            {
				// Find by ID alone returns the installed record whatever its version, which is
				// then compared with the available version.
				var installedPackage = m_InstalledList.Find(package.PackageID);
				if ((installedPackage == null) || (package.IsNewerVersionThan(installedPackage)))
				{
					if (installedPackage != null)
					{
						package.IsUpdate = true;
					}
					// A package whose exact version is already registered as installed is never
					// offered.
					if(m_InstalledList.Find(package.PackageID, package.Version) == null)
					{
						if(CheckIfRequiredsAreAvailable(package))
						{
							bool shouldBeSelected = false;
							bool isRefused = (m_RefusedList.Find(package.PackageID, package.Version) != null);
							bool isInitiallyChecked = initiallyCheckedPackages.Contains(package.PackageID);

							// An initially checked package is selected even if refused. Otherwise
							// it is selected only when advised and not refused at this exact
							// version. For example, advised B 1.1 with a refusal recorded for B
							// 1.0 is preselected, but not with a refusal for B 1.1.
							if (isInitiallyChecked)
							{
								shouldBeSelected = true;
							}
							else if(package.InstallAdvice == InstallAdviceType.AdviceInstall && !isRefused)
							{
								shouldBeSelected = true;
							}

							m_UIPackageList.Add(new UIPackageItem(package, shouldBeSelected));
						}
					}
				}
            }

			// Requirements are selected in a separate pass after all items exist, since a required
			// item may be added after the item that needs it.
			foreach (UIPackageItem uiItem in m_UIPackageList)
			{
				if (uiItem.IsSelected)
				{
					foreach (BasePackage requiredPackage in uiItem.RequiredPackages)
					{
						setSelectedStateOfItem(requiredPackage.PackageID, requiredPackage.Version, true);
					}
				}
			}
		}

		private bool ExternalPackageIsInstalled(BasePackage externalPackage)
		{
			return nativeGameScanner.IsInstalled(externalPackage.PackageID,externalPackage.Version);
		}

		/// <summary>
		/// Recursive check. Every required package needs an available package with the same ID at
		/// an equal or newer version, whose own requirements pass too. Every external requirement
		/// must be reported installed by the native game scanner.
		/// </summary>
		private bool CheckIfRequiredsAreAvailable(AvailablePackage package)
		{
            foreach (BasePackage requiredPackage in package.RequiredPackages)
			{
                AvailablePackage requiredAvailablePackage = GetRequiredAvailablePackage(m_AvailableList, requiredPackage);
				if (requiredAvailablePackage == null)
				{
					return false;
				}
				else
				{
					if (!CheckIfRequiredsAreAvailable(requiredAvailablePackage))
					{
						return false;
					}
				}
			}

			foreach(var externalReq in package.RequiredExternalPackages)
			{
				if(!ExternalPackageIsInstalled(externalReq))
				{
					return false;
				}
			}
			return true;
		}

		private delegate void closeProgressDialogDelegate();

		/// <summary>
		/// Returns the first match in list order, which is not necessarily the newest matching
		/// version.
		/// </summary>
		static private AvailablePackage GetRequiredAvailablePackage(AvailablePackageList packages, BasePackage package)
		{
			foreach (AvailablePackage item in packages)
			{
				if (item.PackageID == package.PackageID && item.IsNewerOrEqualVersionThan(package))
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// OnStateChanged fires only when at least one item's selection actually changed, including
		/// changes made by the cascade.
		/// </summary>
		public void UpdateItem(string packageID, string version, bool checkedState)
		{
			if (setSelectedStateOfItem(packageID, version, checkedState))
			{
				if (OnStateChanged != null)
				{
					OnStateChanged();
				}
			}
		}

		/// <summary>
		/// Selecting an item also selects its requirements, and deselecting it also deselects the
		/// items that depend on it, recursively. It returns true if any item changed. An ID and
		/// version not in the UI list changes nothing, so its cascade is skipped too. For example,
		/// if A requires B, deselecting B deselects A, and selecting A selects B.
		/// </summary>
		private bool setSelectedStateOfItem(string id, string version, bool checkedState)
		{
			bool update = false;
			UIPackageItem activePackage = m_UIPackageList.Find(id, version);
			if (activePackage != null)
			{
				if (activePackage.IsSelected != checkedState)
				{
					update = true;
					activePackage.IsSelected = checkedState;
				}
				if (checkedState)
				{
					foreach (BasePackage requiredPackage in activePackage.RequiredPackages)
					{
						update |= setSelectedStateOfItem(requiredPackage.PackageID, requiredPackage.Version, checkedState);
					}
				}
				else
				{
					List<BasePackage> packagesThatDependOnThis = getPackagesThatDependOnPackage(activePackage);
					foreach(BasePackage package in packagesThatDependOnThis)
					{
						update |= setSelectedStateOfItem(package.PackageID, package.Version, checkedState);
					}
				}
			}
			return update;
		}

		/// <summary>
		/// An item counts as a dependant when it requires this package's ID at a version this
		/// package meets, unless the installed version already meets that requirement. For example,
		/// if A needs B 1.0 and B 2.0 is installed, deselecting the B update leaves A selected. The
		/// break stops at the first requirement carrying this ID.
		/// </summary>
		private List<BasePackage> getPackagesThatDependOnPackage(BasePackage packageOnWhichOthersMayDepend)
		{
			List<BasePackage> returnList = new List<BasePackage>();
			foreach (UIPackageItem item in m_UIPackageList)
			{
				foreach (BasePackage package in item.RequiredPackages)
				{
					if (package.PackageID == packageOnWhichOthersMayDepend.PackageID)
					{
						RegistryPackage installedPackage = m_InstalledList.Find(package.PackageID);
						if (installedPackage != null && installedPackage.IsNewerOrEqualVersionThan(package))
						{
							break;
						}
						else if (packageOnWhichOthersMayDepend.IsNewerOrEqualVersionThan(package))
						{
							// Only the ID and version are carried over, which is all
							// setSelectedStateOfItem needs to look the item up again.
							returnList.Add(new BasePackage(item.PackageID, item.Version));
							break;
						}
					}
				}
			}
			return returnList;
		}

		/// <summary>
		/// Distinct EULA URLs of the selected items, in list order; Install downloads exactly
		/// these.
		/// </summary>
		public List<Uri> GetEulaUrls()
		{
			List<Uri> eulaUrls = new List<Uri>();
			foreach (UIPackageItem uiItem in m_UIPackageList)
			{
				if (uiItem.IsSelected)
				{
					if (!eulaUrls.Contains(uiItem.EulaUrl))
					{
						eulaUrls.Add(uiItem.EulaUrl);
					}
				}
			}
			return eulaUrls;
		}

		Form m_ProgressDialog;
		ProgressUpdateCallback m_ProgressDialogUpdateCallback;

		public void Install()
		{
			// The factory returns the progress callback through the out parameter, and Commit
			// later passes it to the committer.
			m_ProgressDialog = m_ProgressDialogFactory.getDialog(new cancelPressed(progrBarCancelPressedHandler), out m_ProgressDialogUpdateCallback);

			m_DownLoader = new FileDownloader(DownloadPath);
			m_DownLoader.OnDownloadDone += new FileDownloader.DownloadDone(continueInstallation);
			
			// The download starts before the modal dialog is shown. ShowDialog returns only once a
			// completion path closes the dialog.
			m_DownLoader.startDownload(GetEulaUrls());
			m_ProgressDialog.ShowDialog();
		}

		/// <summary>
		/// During a commit, cancel goes to the committer; before that, it goes to the downloader,
		/// if one has been created.
		/// </summary>
		private void progrBarCancelPressedHandler()
		{
			if (m_CommitInProgress)
			{
				m_PackageCommitter.Cancel();
			}
			else
			{
				if (m_DownLoader != null)
				{
					m_DownLoader.cancelDownload();
				}
			}
		}

		/// <summary>
		/// Called when the EULA downloads finish. A download error ends the flow as DownloadFailed.
		/// Otherwise the progress dialog is hidden while each EULA is shown modally. Any exception
		/// here is also reported as DownloadFailed, with its message.
		/// </summary>
		private void continueInstallation(IDictionary<Uri, string> filesDownloaded, bool errorOccured, string errorMessage)
		{
			try
			{
				if(errorOccured)
				{
					onDownloadDone(true, errorMessage);
					return;
				}
				m_ProgressDialog.Hide();

				List<Uri> eulaUrls = new List<Uri>();

				foreach (Uri url in filesDownloaded.Keys)
				{

					Form dialog = m_EULADialogFactory.getDialog(filesDownloaded[url]);

					DialogResult result = dialog.ShowDialog();
					dialog.Dispose();

					if (result == DialogResult.OK)
					{
						eulaUrls.Add(url);
					}
				}


				// All EULAs must be accepted. With three downloaded and two accepted, 2 != 3, so
				// nothing is installed and EulasNotAccepted is raised.
				if (eulaUrls.Count == filesDownloaded.Count)
				{
					m_ProgressDialog.Show();
					Commit(true, eulaUrls);
				}
				else
				{
					m_CommitInProgress = false;
					closeProgressDialog();
					if (OnInstallDone != null)
					{
						OnInstallDone(ErrorType.EulasNotAccepted, null);
					}
				}
			}
			catch (Exception ex)
			{
				onDownloadDone(true,ex.Message);
			}
		}

		/// <summary>
		/// Recursive. A requirement is met when the installed version is equal or newer. Otherwise
		/// it must appear in packageList at the exact required version and meet its own
		/// requirements. For example, if A needs B 1.2 and B 1.0 is installed, A passes only if B
		/// 1.2's EULA was accepted.
		/// </summary>
		bool hasAllRequiredPackagesEitherEulaAcceptedOrInstalled(UIPackageItem package, UIPackageItemList packageList)
		{
			foreach (BasePackage reqPackage in package.RequiredPackages)
			{
				RegistryPackage installedPackage = m_InstalledList.Find(reqPackage.PackageID);
				if (installedPackage == null || (installedPackage != null && !installedPackage.IsNewerOrEqualVersionThan(reqPackage)))
				{
					UIPackageItem item = packageList.Find(reqPackage.PackageID, reqPackage.Version);
					if (item == null)
					{
						return false;
					}
					else
					{
						if (!hasAllRequiredPackagesEitherEulaAcceptedOrInstalled(item, packageList))
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		public void Commit(bool installPackages, IList<Uri> acceptedEulas)
		{
			// Refusals are recorded first, so even a Close without install persists what the user
			// left unselected.
			updateRefusedList();
			m_CommitInProgress = true;

			UIPackageItemList packagesToInstall = new UIPackageItemList();
			if (installPackages)
			{
				UIPackageItemList packagesWithEula = new UIPackageItemList();
				// Check for Eulas
				foreach (UIPackageItem uiItem in m_UIPackageList)
				{
					if (uiItem.IsSelected && acceptedEulas.Contains(uiItem.EulaUrl))
					{
						packagesWithEula.Add(uiItem);
					}
				}
				
				// The filtered list is passed as the search list, so a required item whose EULA
				// was not accepted also drops the items that need it.
				foreach (UIPackageItem uiItem in packagesWithEula)
				{
					if (hasAllRequiredPackagesEitherEulaAcceptedOrInstalled(uiItem, packagesWithEula))
					{
						packagesToInstall.Add(uiItem);
					}
				}
			}

			if (packagesToInstall.Count > 0)
			{
				// The available list's order is the base order, and addPackageToSortedList moves
				// requirements ahead of the packages that need them.
				List<AvailablePackage> packagesToInstallSorted = new List<AvailablePackage>();
				foreach (AvailablePackage avPackage in m_AvailableList)
				{
					UIPackageItem uiItem = packagesToInstall.Find(avPackage.PackageID, avPackage.Version);
					if (uiItem != null)
					{
						addPackageToSortedList(avPackage, packagesToInstallSorted);
					}
				}
				// The committer is called only when at least one package qualifies; its two
				// callbacks report the download and commit phases separately.
				if (packagesToInstallSorted.Count > 0)
				{
					m_PackageCommitter.CommitPackages(packagesToInstallSorted, new CommitDoneCallback(packageCommitter_onCommitDone), new DownloadDoneCallback(packageCommitter_onDownloadDone), m_ProgressDialogUpdateCallback);
				}
			}
		}

		/// <summary>
		/// Off the dialog's owning thread, this re-invokes itself through Invoke, because a Form
		/// must be closed from the thread that created it.
		/// </summary>
		private void closeProgressDialog()
		{
			if (m_ProgressDialog != null)
			{
				if (m_ProgressDialog.InvokeRequired)
				{
					m_ProgressDialog.Invoke(new closeProgressDialogDelegate(closeProgressDialog));
				}
				else
				{
					m_ProgressDialog.Close();
				}
			}
		}

		private void packageCommitter_onCommitDone(string error)
		{
			// A null error string means success.
			ErrorType errorCode = error != null ? ErrorType.InstallFailed : ErrorType.None;
			m_CommitInProgress = false;
			closeProgressDialog();
			if (OnInstallDone != null)
			{
				OnInstallDone(errorCode, error);
			}
		}

		/// <summary>
		/// The dialog is closed in every case, but only an error clears the commit flag and raises
		/// OnInstallDone; a successful download raises nothing here.
		/// </summary>
		private void onDownloadDone(bool errorOccured, string message)
		{
			closeProgressDialog();
			if(errorOccured)
			{
				m_CommitInProgress = false;
				if (OnInstallDone != null)
				{
					OnInstallDone(ErrorType.DownloadFailed, message);
				}
			}
		}

		private void packageCommitter_onDownloadDone(string error)
		{
			onDownloadDone(error != null, error);
		}

		public string GetDescription(string packageId, string version)
		{
			UIPackageItem packageItem = m_UIPackageList.Find(packageId, version);
			// Returns an empty string rather than null when the item is missing or has no
			// description.
			if(packageItem != null && packageItem.DisplayDescription != null)
			{
				return packageItem.DisplayDescription;
			}
			return "";
		}

		/// <summary>
		/// Counts available packages that are neither installed at an equal or newer version nor
		/// refused at this exact version. For example, installed 1.0 and available 1.1 counts,
		/// unless 1.1 is refused. Unlike the constructor, it does not check requirements.
		/// </summary>
		public int GetNewPackageCount()
		{
			int newPackageCount = 0;
			foreach (AvailablePackage package in m_AvailableList)
			{
				bool isRefused = (m_RefusedList.Find(package.PackageID, package.Version) != null);
				RegistryPackage installedPackage = m_InstalledList.Find(package.PackageID);
				if ((installedPackage == null) || (installedPackage.Version != package.Version))
				{
					if ((installedPackage == null) || !(installedPackage.IsNewerOrEqualVersionThan(package)))
					{
						if (!isRefused)
						{
							newPackageCount++;
						}
					}
				}
			}
			return newPackageCount;
		}

		/// <summary>
		/// Same test as GetNewPackageCount, but refusals are ignored.
		/// </summary>
		public int GetInstallablePackageCount()
		{
			int installablePackageCount = 0;
			foreach (AvailablePackage package in m_AvailableList)
			{
				RegistryPackage installedPackage = m_InstalledList.Find(package.PackageID);
				if ((installedPackage == null) || !(installedPackage.IsNewerOrEqualVersionThan(package)))
				{
					installablePackageCount++;
				}
			}
			return installablePackageCount;
		}

		/// <summary>
		/// Any refusal for the item's ID is dropped, whatever its version, and re-added at the
		/// offered version only if the item is unselected. For example, a refusal for B 1.0 becomes
		/// one for B 1.1 when B 1.1 is left unchecked.
		/// </summary>
		private void updateRefusedList()
		{
			foreach (UIPackageItem item in m_UIPackageList)
			{
				m_RefusedList.Remove(m_RefusedList.Find(item.PackageID));
				if (!item.IsSelected)
				{
					m_RefusedList.Add(new RegistryPackage(item.PackageID, item.Version));
				}
			}
		}

		/// <summary>
		/// Depth-first: requirements that are available and not installed at an equal or newer
		/// version are added before the package, and Contains keeps each package in once.
		/// </summary>
		private void addPackageToSortedList(AvailablePackage avPackage, List<AvailablePackage> packagesToInstallSorted)
		{
			foreach (BasePackage reqPackage in avPackage.RequiredPackages)
			{
				// The requirement is looked up at its exact version, so one available only at a
				// newer version is not pulled in here.
				AvailablePackage reqAvPackage = m_AvailableList.Find(reqPackage.PackageID, reqPackage.Version);
				RegistryPackage reqInstalledPackage = m_InstalledList.Find(reqPackage.PackageID);
				if (reqAvPackage != null && (reqInstalledPackage == null || !reqInstalledPackage.IsNewerOrEqualVersionThan(reqPackage)))
				{
					addPackageToSortedList(reqAvPackage, packagesToInstallSorted);
				}
			}
			if (!packagesToInstallSorted.Contains(avPackage))
			{
				packagesToInstallSorted.Add(avPackage);
			}
		}
	}
}
