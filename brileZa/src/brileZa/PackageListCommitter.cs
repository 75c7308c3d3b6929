/*
 * Downloads the setup files for a list of packages, then runs them as installers, reporting
 * progress and results through delegates the caller supplies. CommitPackages stores the package
 * list and callbacks in fields and starts the downloader. The downloader's done event builds one
 * installer command per downloaded package and hands them to the installer, whose done event
 * reports the commit result. The event handlers read those shared fields, so CommitPackages must
 * run before the events fire, and a new commit replaces the previous commit's callbacks.
 */
using System.Collections.Generic;
using System.Net;
using System;
using System.Windows.Forms;
using System.IO;

namespace brileZa
{
  public class PackageListCommitter : IPackageListCommitter
  {
    private List<AvailablePackage> m_PackagesToInstall;

    private DownloadDoneCallback m_DownloadDoneCallback;
    private ProgressUpdateCallback m_ProgressUpdateCallback;

    private CommitDoneCallback m_CommitDoneCallback;

    private FileDownloader m_FileDownloader;

    private PackageInstaller m_PackageInstaller;

    /// <summary>
    /// Both collaborators are dereferenced here to subscribe the handlers, so neither may be null.
    /// </summary>
    public PackageListCommitter(PackageInstaller installer, FileDownloader downloader)
    {
      m_PackageInstaller = installer;
      m_PackageInstaller.OnInstallDone += new PackageInstaller.InstallDoneHandler(installer_OnInstallDone);

      m_FileDownloader = downloader;
      m_FileDownloader.OnDownloadDone += new FileDownloader.DownloadDone(downloader_onDownloadDone);
      m_FileDownloader.OnUpdateProgress += new FileDownloader.ProgressUpdate(downloader_OnUpdateProgress);
    }

    private void downloader_onDownloadDone(IDictionary<Uri, String> downloadedFiles, Boolean errorOccured, String errorMessage)
    {
      if (m_DownloadDoneCallback != null)
      {
        // The download callback gets null on success and the error message on failure.
        m_DownloadDoneCallback(errorOccured ? errorMessage : null);
      }

      if (errorOccured)
      {
        // Without a download callback the failure ends the commit.
        if (m_DownloadDoneCallback == null)
        {
          m_CommitDoneCallback(errorMessage);
        }
        return;
      }

      if (m_PackageInstaller != null)
      {
        List<PackageInstaller.InstallerCommand> InstallerCommands = new List<PackageInstaller.InstallerCommand>();

        foreach (AvailablePackage package in m_PackagesToInstall)
        {
          // A package whose SetupURL is missing from downloadedFiles gets no command, so the
          // installed count later falls short and the commit reports failure.
          if (downloadedFiles.ContainsKey(package.SetupURL))
          {
            PackageInstaller.InstallerCommand command = new PackageInstaller.InstallerCommand();
            command.Path = downloadedFiles[package.SetupURL];
            command.Arguments = "";
            if (package.InstallerSilentFlag != String.Empty)
            {
              command.Arguments += package.InstallerSilentFlag + " ";
            }
            // Only fresh installs get the destination override, not updates. For example, silent
            // flag "/S" and override flag "/D=" give "/S /D=\"<dir>\" ", which is trimmed to "/S
            // /D=\"<dir>\"".
            if (package.IsUpdate == false && package.InstallerDestinationOverrideFlag != String.Empty)
            {               
              command.Arguments += constructInstallerOverrideCommand(package.InstallerDestinationOverrideFlag);
            }
            command.Arguments = command.Arguments.Trim();
            InstallerCommands.Add(command);
          }
        }

        m_PackageInstaller.install(InstallerCommands);
      }
    }

    public static string constructInstallerOverrideCommand(string flag)
    {
      string command;
      // The target is the parent of the application's startup folder.
      DirectoryInfo directoryData = Directory.GetParent(Application.StartupPath);
      //if no {0} is specified, just return *flag + *path
      if (flag.IndexOf("{0}") != -1)
      {
          // With a placeholder, the path is substituted unquoted, so "--dir={0}" becomes "--dir="
          // followed by the parent path.
          command = String.Format(flag, directoryData.FullName);
      }
      else
      {
        command = flag + "\"" + directoryData.FullName + "\" ";
      }
      return command;
    }

    private void installer_OnInstallDone(int installedPackageCount)
    {
      if (m_CommitDoneCallback != null)
      {
        // Success means every requested package was installed. Failure is passed as String.Empty
        // rather than null, so callers must test for null, not for emptiness.
        Boolean success = (installedPackageCount == m_PackagesToInstall.Count);
        m_CommitDoneCallback(success ? null : String.Empty);
      }
    }

    public void CommitPackages(List<AvailablePackage> packages, CommitDoneCallback commitDoneCallback)
    {
      CommitPackages(packages, commitDoneCallback, null, null);
    }

    public void CommitPackages(List<AvailablePackage> packages, CommitDoneCallback commitDoneCallback, DownloadDoneCallback downloadDoneCallback, ProgressUpdateCallback progressUpdateCallback)
    {
      if (commitDoneCallback == null)
      {
        throw new ArgumentNullException("commitDoneCallback cannot be null");
      }

      m_DownloadDoneCallback = downloadDoneCallback;
      m_ProgressUpdateCallback = progressUpdateCallback;
      m_CommitDoneCallback = commitDoneCallback;

      List<Uri> urisToDownload = new List<Uri>();

      foreach (AvailablePackage package in packages)
      {
        urisToDownload.Add(package.SetupURL);
      }

      m_PackagesToInstall = packages;
      m_FileDownloader.startDownload(urisToDownload);
    }

    public void Cancel()
    {
      m_FileDownloader.cancelDownload();
    }

    private void downloader_OnUpdateProgress(int packagesDone, int totalPackages, System.Net.DownloadProgressChangedEventArgs args)
    {
      if (m_ProgressUpdateCallback != null)
      {
        // The done count is passed on one higher, so 0 done of 3 reaches the callback as 1 of 3.
        m_ProgressUpdateCallback(packagesDone+1, totalPackages, args);
      }
    }
  }
}
