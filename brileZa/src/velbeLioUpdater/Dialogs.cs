using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using brileZa;
using syroVan;

namespace velbeLioUpdater
{
	/// <summary>
	/// Shows a downloaded licence; Accept answers OK, Decline answers Cancel.
	/// </summary>
	public class EulaDialog : Form
	{
		public EulaDialog(string eulaFilePath)
		{
			Text = "Licence agreement";
			ClientSize = new Size(480, 360);
			StartPosition = FormStartPosition.CenterParent;
			TextBox licence = new TextBox();
			licence.Name = "licenceText";
			licence.Multiline = true;
			licence.ReadOnly = true;
			licence.ScrollBars = ScrollBars.Vertical;
			licence.Text = File.ReadAllText(eulaFilePath);
			licence.SetBounds(12, 12, 456, 300);
			Button accept = new Button();
			accept.Name = "acceptButton";
			accept.Text = "Accept";
			accept.DialogResult = DialogResult.OK;
			accept.SetBounds(312, 324, 75, 25);
			Button decline = new Button();
			decline.Name = "declineButton";
			decline.Text = "Decline";
			decline.DialogResult = DialogResult.Cancel;
			decline.SetBounds(393, 324, 75, 25);
			Controls.AddRange(new Control[] { licence, accept, decline });
			AcceptButton = accept;
			CancelButton = decline;
		}
	}

	public class EulaDialogFactory : IEULADialogFactory
	{
		public Form getDialog(string eulaFilePath)
		{
			return new EulaDialog(eulaFilePath);
		}
	}

	/// <summary>
	/// A progress bar for the downloads, with Cancel.
	/// </summary>
	public class ProgressDialog : Form
	{
		ProgressBar progressBar = new ProgressBar();
		Label statusLabel = new Label();

		public ProgressDialog(cancelPressed cancelHandler)
		{
			Text = "velbeLio Updater";
			ClientSize = new Size(360, 100);
			StartPosition = FormStartPosition.CenterParent;
			ControlBox = false;
			statusLabel.Name = "statusLabel";
			statusLabel.Text = "Downloading...";
			statusLabel.SetBounds(12, 8, 336, 20);
			progressBar.Name = "progressBar";
			progressBar.SetBounds(12, 32, 336, 20);
			Button cancel = new Button();
			cancel.Name = "cancelButton";
			cancel.Text = "Cancel";
			cancel.SetBounds(273, 64, 75, 25);
			cancel.Click += delegate { cancelHandler(); };
			Controls.AddRange(new Control[] { statusLabel, progressBar, cancel });
			this.cancelHandler = cancelHandler;
		}

		cancelPressed cancelHandler;
		const int WM_SYSCOMMAND = 0x0112;
		const int SC_CLOSE = 0xF060;

		/// <summary>
		/// A close by the user (the window manager's close, Alt+F4) acts as Cancel.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_SYSCOMMAND && ((int)m.WParam & 0xFFF0) == SC_CLOSE)
			{
				cancelHandler();
				return;
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Mono destroys the window when ShowDialog ends, which the updater's Close does once the
		/// downloads are done; the window is made again so that the installer's thread can still
		/// invoke on it when the install is done.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed(e);
			if (!Disposing && !IsDisposed)
			{
				Timer recreate = new Timer();
				recreate.Interval = 1;
				recreate.Tick += delegate
				{
					recreate.Dispose();
					if (!IsDisposed && !IsHandleCreated)
					{
						CreateHandle();
					}
				};
				recreate.Start();
			}
		}

		public void UpdateProgress(int packagesDone, int totalPackages, DownloadProgressChangedEventArgs args)
		{
			statusLabel.Text = string.Format("Downloading {0} of {1}", packagesDone, totalPackages);
			progressBar.Value = args.ProgressPercentage;
		}
	}

	public class ProgressDialogFactory : IProgressDialogFactory
	{
		public Form getDialog(cancelPressed cancelHandler, out ProgressUpdateCallback progressUpdateCallback)
		{
			ProgressDialog dialog = new ProgressDialog(cancelHandler);
			progressUpdateCallback = new ProgressUpdateCallback(dialog.UpdateProgress);
			return dialog;
		}
	}
}
