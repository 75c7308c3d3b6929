/*
 * Lays out a title, two check boxes and a link in a top-down flow, and keeps the boxes in step
 * with stored settings. The first box follows a DWORD under the current user's Updater registry
 * key, and the second follows the flag that FXGenController gets and sets. Stored values are read
 * in the VisibleChanged handler each time the control becomes visible. Each box's Click handler
 * writes the new state at once, so nothing waits for a save step. The link leaves the page only by
 * hiding this control.
 */
namespace Zentevik.velbeLio.Incubator.ControlPanel.Panels.PreferencesPanel
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Zentevik.velbeLio.Incubator.Utils;

    /// <summary>
    /// The preferences page: the tray icon setting that the notification daemon reads and FXGen's
    /// Enabled flag. Each change is stored at once; the link hides the page, which sends the user
    /// home.
    /// </summary>
    public class PreferencesPanel : UserControl
    {
        /// <summary>
        /// Full key name with the hive root, which is the form Registry.GetValue and
        /// Registry.SetValue take; the daemon tests read the same value.
        /// </summary>
        private const string UpdaterKey = @"HKEY_CURRENT_USER\SOFTWARE\velbeLio\Updater";
        private const string AlwaysShowNotificationIcon = "AlwaysShowNotificationIcon";

        private CheckBox notificationIconCheckBox = new CheckBox();
        private CheckBox fxGenCheckBox = new CheckBox();
        private LinkLabel homeLink = new LinkLabel();

        public PreferencesPanel()
        {
            FlowLayoutPanel layout = new FlowLayoutPanel();
            layout.Dock = DockStyle.Fill;
            layout.FlowDirection = FlowDirection.TopDown;
            layout.Padding = new Padding(16);

            Label titleLabel = new Label();
            titleLabel.AutoSize = true;
            titleLabel.Font = new Font(SystemFonts.MessageBoxFont, FontStyle.Bold);
            titleLabel.Text = "Preferences";

            this.notificationIconCheckBox.AutoSize = true;
            this.notificationIconCheckBox.Name = "notificationIconCheckBox";
            this.notificationIconCheckBox.Text = "Always show the velbeLio icon in the notification area";
            // Click is used rather than CheckedChanged. Setting Checked in code when the page is
            // shown raises no Click, so reloading a value never writes it back. By the time Click
            // fires, the box has already toggled to its new state.
            this.notificationIconCheckBox.Click += new EventHandler(this.NotificationIconClick);

            this.fxGenCheckBox.AutoSize = true;
            this.fxGenCheckBox.Name = "fxGenCheckBox";
            this.fxGenCheckBox.Text = "Enable FXGen effects";
            this.fxGenCheckBox.Click += new EventHandler(this.FxGenClick);

            this.homeLink.AutoSize = true;
            this.homeLink.Name = "homeLink";
            this.homeLink.Text = "Back to the home page";
            this.homeLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.HomeLinkClicked);

            layout.Controls.AddRange(new Control[] { titleLabel, this.notificationIconCheckBox, this.fxGenCheckBox, this.homeLink });
            this.Controls.Add(layout);
            this.VisibleChanged += new EventHandler(this.PreferencesPanel_VisibleChanged);
        }

        /// <summary>
        /// Shows the stored settings each time the page is shown; FXGen's setting only when FXGen
        /// is installed.
        /// </summary>
        private void PreferencesPanel_VisibleChanged(object sender, EventArgs e)
        {
            // VisibleChanged also fires when the control is hidden, and then nothing is read.
            if (Visible)
            {
                // Registry.GetValue gives the default 1 when the value is missing, but null when
                // the whole key is missing.
                object value = Registry.GetValue(UpdaterKey, AlwaysShowNotificationIcon, 1);
                // A missing key, a missing value or a value that is not a DWORD all count as on;
                // only a stored DWORD 0 clears the box, so 0 gives unchecked and 5 gives checked.
                this.notificationIconCheckBox.Checked = !(value is int) || (int)value != 0;
                this.fxGenCheckBox.Visible = FXGenController.IsFxGenAvailable();
                this.fxGenCheckBox.Checked = FXGenController.GetFxGenEnabled();
            }
        }

        private void NotificationIconClick(object sender, EventArgs e)
        {
            // Writes 1 or 0 as a DWORD, the only type the reading side treats as off; SetValue
            // creates the key when it is absent.
            Registry.SetValue(UpdaterKey, AlwaysShowNotificationIcon, this.notificationIconCheckBox.Checked ? 1 : 0, RegistryValueKind.DWord);
        }

        private void FxGenClick(object sender, EventArgs e)
        {
            try
            {
                FXGenController.SetFxGenEnabled(this.fxGenCheckBox.Checked);
            }
            catch (Exception ex)
            {
                // The error is shown in a box titled with the check box's text; the check box
                // stays as clicked until the next showing reloads it.
                MessageBox.Show(this, ex.Message, this.fxGenCheckBox.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void HomeLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Hiding raises VisibleChanged, which reads nothing here; in the control panel tests
            // the home page is the one visible after this.
            this.Visible = false;
        }
    }
}
