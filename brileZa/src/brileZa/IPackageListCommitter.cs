using System;
using System.Collections.Generic;
using System.Net;

namespace brileZa
{
	/// <summary>null when the commit succeeded, else the error (possibly empty).</summary>
	public delegate void CommitDoneCallback(string error);

	/// <summary>null when every download succeeded, else the error message.</summary>
	public delegate void DownloadDoneCallback(string error);

	public delegate void ProgressUpdateCallback(int packagesDone, int totalPackages, DownloadProgressChangedEventArgs args);

	/// <summary>
	/// Downloads and installs a list of packages.
	/// </summary>
	public interface IPackageListCommitter
	{
		void CommitPackages(List<AvailablePackage> packages, CommitDoneCallback commitDoneCallback, DownloadDoneCallback downloadDoneCallback, ProgressUpdateCallback progressUpdateCallback);

		void Cancel();
	}
}
