/*
 * Downloads a list of addresses one after another with a single WebClient, saving each in the
 * download folder under the last segment of its path. startDownload resets the shared state and
 * starts the chain, and each completion event starts the next download, so only one file is in
 * transfer at a time. The run ends through done, which disposes the client and raises
 * OnDownloadDone with the map from address to local file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace brileZa
{
	/// <summary>
	/// Downloads each address in turn into its folder, keeping the file name, and reports progress.
	/// A failed or cancelled download ends the run with its message.
	/// </summary>
	public class FileDownloader
	{
		public delegate void DownloadDone(IDictionary<Uri, String> downloadedFiles, Boolean errorOccured, String errorMessage);
		public delegate void ProgressUpdate(int packagesDone, int totalPackages, DownloadProgressChangedEventArgs args);

		public event DownloadDone OnDownloadDone;
		public event ProgressUpdate OnUpdateProgress;

		string m_DownloadFolder;
		WebClient m_Client;
		IList<Uri> m_Uris;
		int m_Current;
		Dictionary<Uri, string> m_DownloadedFiles;

		public FileDownloader(string downloadFolder)
		{
			m_DownloadFolder = downloadFolder;
		}

		public void startDownload(IList<Uri> uris)
		{
			m_Uris = uris;
			// Starts at -1 because downloadNext increments before it reads, so the first call
			// fetches index 0.
			m_Current = -1;
			m_DownloadedFiles = new Dictionary<Uri, string>();
			m_Client = new WebClient();
			m_Client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
			m_Client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
			downloadNext();
		}

		public void cancelDownload()
		{
			if (m_Client != null)
			{
				m_Client.CancelAsync();
			}
		}

		private void downloadNext()
		{
			m_Current++;
			// An empty list reaches this at once (0 == 0) and ends without error, having
			// downloaded nothing.
			if (m_Current == m_Uris.Count)
			{
				done(false, null);
				return;
			}
			Uri uri = m_Uris[m_Current];
			string file = Path.Combine(m_DownloadFolder, Path.GetFileName(uri.LocalPath));
			// The address is recorded before its transfer starts, so after a failure the map
			// passed to OnDownloadDone also holds the failed one.
			m_DownloadedFiles[uri] = file;
			m_Client.DownloadFileAsync(uri, file);
		}

		private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			if (OnUpdateProgress != null)
			{
				// m_Current is zero-based: while the first of three files downloads this reports 0
				// of 3.
				OnUpdateProgress(m_Current, m_Uris.Count, e);
			}
		}

		private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				done(true, "The download was cancelled.");
			}
			else if (e.Error != null)
			{
				done(true, e.Error.Message);
			}
			else
			{
				downloadNext();
			}
		}

		private void done(bool errorOccured, string errorMessage)
		{
			m_Client.Dispose();
			if (OnDownloadDone != null)
			{
				OnDownloadDone(m_DownloadedFiles, errorOccured, errorMessage);
			}
		}
	}
}
