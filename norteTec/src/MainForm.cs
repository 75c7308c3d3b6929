/*
 * Runs a hidden window that takes notification data sent by other processes as WM_COPYDATA
 * messages and shows it as tray balloon tips, one at a time. Incoming items wait in a queue, and
 * only the head is on screen. Closing or clicking a balloon removes the head and shows the next
 * one. A registry monitor on the updater key re-reads the setting that keeps the tray icon visible
 * while nothing is pending. A click or double-click starts a program whose folder is looked up in
 * the registry, with a fixed folder as fallback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Microsoft.Win32;
using norteTec.Localization;
using PlatformCS;

namespace norteTec {
	public class MainForm : Form {
		private const string REGKEY_ROOT = @"HKEY_CURRENT_USER\";
		private const string REGKEY_UPDATER = @"SOFTWARE\velbeLio\Updater\";
		private const string REGKEY_UPDATER_CONTROLPANEL = @"SOFTWARE\velbeLio\Updater\InstalledPackages\{93F00A69-865C-4FEE-AB52-EF2312A28252}";
		private const string REGKEY_UNINSTALL_CONTROLPANEL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{93F00A69-865C-4FEE-AB52-EF2312A28252}_is1";
		private const string REGVAL_ALWAYS_SHOW_NOTIFICATIONICON = "AlwaysShowNotificationIcon";
		/// <summary>
		/// Lets the window accept message 0x004A (WM_COPYDATA) from processes with lower privilege,
		/// so senders are not blocked by message filtering.
		/// </summary>
		[DllImport("User32.dll", EntryPoint="ChangeWindowMessageFilterEx")]
		private static extern int ChangeWindowMessageFilterEx(IntPtr hWnd,
			UInt32 msg, UInt32 flags, IntPtr pNull);
		/// <summary>
		/// The head is the balloon currently shown. An item stays queued until its balloon is
		/// closed or clicked.
		/// </summary>
		protected Queue<BalloonItem> m_QueuedNotifications = new Queue<BalloonItem>();
		protected NotifyIcon AppIcon = new NotifyIcon();
		RegistryMonitor m_RegistryMonitor;
		bool m_AlwaysShow;
		// A balloon of the queue's head is open; Mono raises BalloonTipClosed also for one already gone.
		bool m_BalloonOpen;
		/// <summary>
		/// Raised each time a balloon is put on screen, including each later item shown from the
		/// queue.
		/// </summary>
		public event EventHandler HasShownNotification;
		private System.ComponentModel.IContainer components;

		public MainForm() {
			this.InitializeComponent();
			this.Visible = false;

			AppIcon.Icon = Resources.velbeLio;
			AppIcon.Text = DaemonLocalization.Notification;

			AppIcon.BalloonTipClicked += new EventHandler(OnBalloonTipClicked);
			AppIcon.BalloonTipClosed += new EventHandler(OnBalloonTipClosed);
			AppIcon.DoubleClick += new EventHandler(onDoubleClick);
			this.setTrayIconVisible();
			try {
				m_RegistryMonitor = new RegistryMonitor(RegistryMonitor.HKEY_CURRENT_USER, REGKEY_UPDATER, false, RegistryMonitor.MonitorOptions.ChangingValues);
			} catch (Exception ex) {
				MessageBox.Show(DaemonLocalization.DaemonProblem + "\n" + ex.Message + "\n" + DaemonLocalization.Reinstall, DaemonLocalization.ProgramError, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Leaving here keeps the monitor null and skips the message filter, so the icon
				// setting is read only this once.
				return;
			}
			m_RegistryMonitor.RegistryChanged += new EventHandler(onRegistryKeyChanged);
			m_RegistryMonitor.Start();

			//Allow form to receive Copy Data window messages
			try {
				// Catching SystemException also covers a missing entry point on systems without
				// this API.
				ChangeWindowMessageFilterEx(Handle, 0x004A, 1, IntPtr.Zero);
			} catch (SystemException) {
			}
		}
		private void onDoubleClick(object sender, EventArgs e) {
			// While notifications are pending, a double-click does nothing.
			if (m_QueuedNotifications.Count == 0) {
				String path = string.Empty;

				try {
					// Lookup order is the updater's InstallDir, then the installer's app path,
					// then the fixed folder below. Registry errors are swallowed so the fallback
					// still applies.
					if (string.IsNullOrEmpty(path)) {
						RegistryKey keyInstalls = Registry.LocalMachine.OpenSubKey(REGKEY_UPDATER_CONTROLPANEL);
						if (keyInstalls != null) {
							path = keyInstalls.GetValue("InstallDir") as string;
							keyInstalls.Close();
						}
					}
					if (string.IsNullOrEmpty(path)) {
						RegistryKey key = Registry.LocalMachine.OpenSubKey(REGKEY_UNINSTALL_CONTROLPANEL);
						if (key != null) {
							path = key.GetValue("Inno Setup: App Path") as string;
							key.Close();
						}
					}
				} catch (SystemException) {
				}
				if (string.IsNullOrEmpty(path)) {
					path = @"C:\Program Files\velbeLio\Control Panel";
				}
				path = Path.Combine(path, "rentaTo.exe");

				try {
					ProcessStartInfo pi = new ProcessStartInfo(path);
					Process.Start(pi);
				} catch (Exception ex) {
					MessageBox.Show(ex.Message + path);
				}
			}
		}
		private void setTrayIconVisible() {
			// A missing value reads as 1, so the icon shows by default. A value that is not an int
			// counts as off. For example, a DWORD 0 hides the icon unless notifications are
			// queued.
			object o = Registry.GetValue(REGKEY_ROOT + REGKEY_UPDATER, REGVAL_ALWAYS_SHOW_NOTIFICATIONICON, 1);
			if (o as int? != null && (int)o != 0) {
				m_AlwaysShow = true;
			} else {
				m_AlwaysShow = false;
			}
			// With items queued, the icon must stay visible for the balloon. The close or click
			// handler hides it once the queue drains.
			if (m_QueuedNotifications.Count == 0) {
				AppIcon.Visible = m_AlwaysShow;
			}
		}
		//Stop showing notifications when the balloon buttons are pressed
		private void OnBalloonTipClosed(object sender, EventArgs e) {
			if (!m_BalloonOpen) {
				return;
			}
			m_BalloonOpen = false;
			if (m_QueuedNotifications.Count > 0) {
				m_QueuedNotifications.Dequeue();
			}
			this.ShowTopOfQueuedNotifications();
			if (!m_AlwaysShow && m_QueuedNotifications.Count == 0) {
				AppIcon.Visible = false;
			}
		}

		//Run the application if clicked
		private void OnBalloonTipClicked(object sender, EventArgs e) {
			// An empty command, or "rentaTo.exe" in any letter case, is resolved against the
			// install folder. Any other command runs as given, with its arguments.
			m_BalloonOpen = false;
			if (m_QueuedNotifications.Count > 0) {
				BalloonItem item = m_QueuedNotifications.Dequeue();
				if (string.IsNullOrEmpty(item.Command) || string.Compare(item.Command, "rentaTo.exe", true) == 0) {
					String path = string.Empty;

					try {
						if (string.IsNullOrEmpty(path)) {
							RegistryKey keyInstalls = Registry.LocalMachine.OpenSubKey(REGKEY_UPDATER_CONTROLPANEL);
							if (keyInstalls != null) {
								path = keyInstalls.GetValue("InstallDir") as string;
								keyInstalls.Close();
							}
						}
						if (string.IsNullOrEmpty(path)) {
							RegistryKey key = Registry.LocalMachine.OpenSubKey(REGKEY_UNINSTALL_CONTROLPANEL);
							if (key != null) {
								path = key.GetValue("Inno Setup: App Path") as string;
								key.Close();
							}
						}
					} catch (SystemException) {
					}
					if (string.IsNullOrEmpty(path)) {
						path = @"C:\Program Files\velbeLio\Control Panel";
					}

					item.Command = Path.Combine(path, "rentaTo.exe");
				}
				try {
					ProcessStartInfo psi = new ProcessStartInfo(item.Command, item.CommandArguments);
					Process.Start(psi);
				} catch (Exception ex) {
					MessageBox.Show(ex.Message + item.Command);
				}
				// The next balloon is shown even if starting the command failed.
				this.ShowTopOfQueuedNotifications();
				if (!m_AlwaysShow && m_QueuedNotifications.Count == 0) {
					AppIcon.Visible = false;
				}
			}
		}

		protected override void DefWndProc(ref Message m) {
			//Handle window message from another CopyData. Decode the message and 
			//Show the notification if applicable
			switch (m.Msg) {
				case 0x004A: //Copy Data Message from other application
					// Only messages whose WParam matches the identifier are decoded. Other
					// copy-data messages get default handling.
					if (m.WParam == (IntPtr)BalloonItem.CopydataIdentifier) {
						this.ShowItem(m);
					} else {
						base.DefWndProc(ref m);
					}
					break;
				default:
					base.DefWndProc(ref m);
					break;
			}
		}

		protected void ShowTopOfQueuedNotifications() {
			if (m_QueuedNotifications.Count != 0) {
				// The icon is forced visible because a balloon needs a visible icon, even when the
				// setting hides it.
				AppIcon.Visible = true;
				BalloonItem item = m_QueuedNotifications.Peek();
				AppIcon.ShowBalloonTip(item.DurationSeconds, item.Title, item.Text, item.Icon);
				m_BalloonOpen = true;
				if (HasShownNotification != null) {
					HasShownNotification(this, new EventArgs());
				}
			}
		}

		protected void ShowItem(Message m) {
			BalloonItem item = BalloonMessageConverter.ConvertMessage(m.LParam);
			m_QueuedNotifications.Enqueue(item);
			// Only an item that became the head is shown at once. If two arrive, the first shows
			// and the second waits until the first closes or is clicked.
			if (m_QueuedNotifications.Count == 1) {
				this.ShowTopOfQueuedNotifications();
			}
		}

		private void MainForm_FormClosed(object sender, FormClosedEventArgs e) {
			//Dispose the systray icon upon shutdown
			AppIcon.Dispose();
		}

		private void onRegistryKeyChanged(object sender, EventArgs e) {
			// The monitor calls from its own thread; the icon belongs to the window's thread.
			this.BeginInvoke(new MethodInvoker(this.setTrayIconVisible));
			// The monitor signals once per Start: re-arm it for the next change.
			m_RegistryMonitor.Start();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Zero opacity, minimized state and no taskbar entry keep the window unseen. It exists to
		/// receive messages.
		/// </summary>
		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
			this.SuspendLayout();
			// 
			// MainForm
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.BackColor = SystemColors.Control;
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.Opacity = 0D;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.WindowState = FormWindowState.Minimized;
			this.FormClosed += new FormClosedEventHandler(this.MainForm_FormClosed);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
