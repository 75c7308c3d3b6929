/*
 * Shows the manager's packages as tick boxes and keeps the ticks and the Install and Close buttons
 * in step with the manager's state. A tick by the user goes to UpdateItem, and then every row is
 * redrawn from its item's IsSelected, so the list shows what the manager decided for every item,
 * not only the one clicked. Install runs through the manager; its completion may arrive on another
 * thread and is passed to the UI thread before a message is shown. Closing is refused while the
 * manager reports that it cannot close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using syroVan;

namespace velbeLioUpdater
{
	/// <summary>
	/// The updater's window: a tick box per package offered, the selected package's description,
	/// Install and Close. UpdaterUIManager decides what is ticked and what may be done.
	/// </summary>
	public class UpdaterForm : Form
	{
		UpdaterUIManager m_Manager;
		ListView packageList = new ListView();
		Label descriptionLabel = new Label();
		Button installButton = new Button();
		Button closeButton = new Button();
		/// <summary>
		/// True while manager_OnStateChanged sets Checked, so the ItemChecked events that this
		/// raises are ignored instead of being sent back to UpdateItem.
		/// </summary>
		bool m_Refreshing;

		public UpdaterForm(UpdaterUIManager manager)
		{
			m_Manager = manager;
			Text = "velbeLio Updater";
			ClientSize = new Size(480, 360);
			StartPosition = FormStartPosition.CenterScreen;

			packageList.Name = "packageList";
			packageList.CheckBoxes = true;
			packageList.View = View.Details;
			packageList.FullRowSelect = true;
			packageList.MultiSelect = false;
			packageList.HideSelection = false;
			packageList.Columns.Add("Package", 300);
			packageList.Columns.Add("Version", 120);
			packageList.SetBounds(12, 12, 456, 200);
			packageList.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
			foreach (UIPackageItem item in manager.GetUiPackageList())
			{
				ListViewItem row = new ListViewItem(new string[] { item.DisplayName, item.Version });
				// The row keeps its UIPackageItem so the handlers can read its id and version
				// back.
				row.Tag = item;
				packageList.Items.Add(row);
			}
			packageList.ItemChecked += new ItemCheckedEventHandler(packageList_ItemChecked);
			packageList.SelectedIndexChanged += new EventHandler(packageList_SelectedIndexChanged);

			descriptionLabel.Name = "descriptionLabel";
			descriptionLabel.SetBounds(12, 220, 456, 90);
			descriptionLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;

			installButton.Name = "installButton";
			installButton.Text = "Install";
			installButton.SetBounds(312, 324, 75, 25);
			installButton.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			installButton.Click += new EventHandler(installButton_Click);

			closeButton.Name = "closeButton";
			closeButton.Text = "Close";
			closeButton.SetBounds(393, 324, 75, 25);
			closeButton.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			closeButton.Click += new EventHandler(closeButton_Click);

			Controls.AddRange(new Control[] { packageList, descriptionLabel, installButton, closeButton });
			m_Manager.OnStateChanged += new UpdaterUIManager.StateChangedEventHandler(manager_OnStateChanged);
			m_Manager.OnInstallDone += new UpdaterUIManager.InstallDoneHandler(manager_OnInstallDone);
			FormClosing += new FormClosingEventHandler(UpdaterForm_FormClosing);
			// Run once here so the first ticks and button states match the manager before the form
			// appears.
			manager_OnStateChanged();
		}

		private void manager_OnStateChanged()
		{
			m_Refreshing = true;
			foreach (ListViewItem row in packageList.Items)
			{
				row.Checked = ((UIPackageItem)row.Tag).IsSelected;
			}
			m_Refreshing = false;
			installButton.Enabled = m_Manager.CanInstall;
			closeButton.Enabled = m_Manager.CanClose;
		}

		private void packageList_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			if (!m_Refreshing)
			{
				UIPackageItem item = (UIPackageItem)e.Item.Tag;
				m_Manager.UpdateItem(item.PackageID, item.Version, e.Item.Checked);
				// Redraws every row, since UpdateItem may change the selection of items other than
				// this one.
				manager_OnStateChanged();
			}
		}

		private void packageList_SelectedIndexChanged(object sender, EventArgs e)
		{
			descriptionLabel.Text = string.Empty;
			if (packageList.SelectedItems.Count > 0)
			{
				UIPackageItem item = (UIPackageItem)packageList.SelectedItems[0].Tag;
				descriptionLabel.Text = m_Manager.GetDescription(item.PackageID, item.Version);
			}
		}

		private void installButton_Click(object sender, EventArgs e)
		{
			// Disabled before Install runs so neither button can be pressed again meanwhile; the
			// refresh after it restores what the manager allows.
			installButton.Enabled = false;
			closeButton.Enabled = false;
			m_Manager.Install();
			manager_OnStateChanged();
		}

		private void manager_OnInstallDone(UpdaterUIManager.ErrorType error, string errorMessage)
		{
			// The installer reports from its own thread.
			if (InvokeRequired)
			{
				// BeginInvoke queues this same call on the UI thread and returns at once; there
				// InvokeRequired is false and the switch runs.
				BeginInvoke(new UpdaterUIManager.InstallDoneHandler(manager_OnInstallDone), error, errorMessage);
				return;
			}
			switch (error)
			{
				case UpdaterUIManager.ErrorType.None:
					MessageBox.Show(this, "The packages were installed.", Text);
					break;
				case UpdaterUIManager.ErrorType.EulasNotAccepted:
					MessageBox.Show(this, "Nothing was installed: a licence was not accepted.", Text);
					break;
				// Any other ErrorType counts as a failure, shown with the error icon and the
				// manager's message appended.
				default:
					MessageBox.Show(this, "The installation failed. " + errorMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
			}
			manager_OnStateChanged();
		}

		private void closeButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Closing records the unticked packages as refused; it is not possible while an install
		/// runs.
		/// </summary>
		private void UpdaterForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (!m_Manager.CanClose)
			{
				e.Cancel = true;
				return;
			}
			// Reached both through the Close button's Close() and through any other close of the
			// window.
			m_Manager.Close();
		}
	}
}
