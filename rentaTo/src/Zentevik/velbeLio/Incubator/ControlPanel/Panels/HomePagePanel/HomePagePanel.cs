namespace Zentevik.velbeLio.Incubator.ControlPanel.Panels.HomePagePanel
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using Zentevik.velbeLio.Incubator.ControlPanel.Localization;
    using Zentevik.velbeLio.Incubator.Utils;

    /// <summary>
    /// Home page panel.
    /// </summary>
    public partial class HomePagePanel : UserControl
    {
        private GoToPageHandler goToPageHandler;

        /// <summary>
        /// Construct a HomPagePanel
        /// </summary>
        public HomePagePanel()
        {
            InitializeComponent();

            //// set all fonts
            foreach (Control c in this.Controls)
            {
                c.Font = SystemFonts.MessageBoxFont;
            }
            // Reading Handle creates the window handle if it does not exist yet, because the theme
            // lookup needs a window.
            Color backgroundColor = Theme.GetBackgroundColor(Handle);
            this.BackColor = backgroundColor;
            this.commandLinkPanel.BackColor = backgroundColor;

            // Before Vista a fixed bold 9 point font and the system text colour replace the
            // designer's title style, and the title shifts 3 pixels left.
            if (!Platform.IsVistaOrLater)
            {
                Font boldFont = new Font(new FontFamily("Helvetica"), 9, FontStyle.Bold);

                this.titleLabel.Font = boldFont;
                this.titleLabel.ForeColor = SystemColors.ControlText;
                this.titleLabel.Location = new Point(-3, this.titleLabel.Location.Y);
            }
        }

        /// <summary>
        /// Goto the Page Handler
        /// </summary>
        /// <param name="pageName">Page Name</param>
        public delegate void GoToPageHandler(string pageName);

        /// <summary>
        ///  Handler for the "GotPage" event.
        /// When this event fires, hope that some control somewhere shows
        /// the page requested. There might be a problem when the 
        /// user is busy entering data somewhere!
        /// </summary>
        public event GoToPageHandler GotoPage
        {
            add
            {
                this.goToPageHandler += value;
            }

            remove
            {
                this.goToPageHandler -= value;
            }
        }

        /// <summary>
        /// Start the Process
        /// </summary>
        /// <param name="command">Command String</param>
        private void StartProcess(string command)
        {
            //// Start a process to open the indicated HTML page
            Process myProcess = new Process();
            myProcess.StartInfo.FileName = command;
            // Shell execution lets the same call open a web address in the default handler or
            // start an executable.
            myProcess.StartInfo.UseShellExecute = true;
            try
            {
                // A failed start shows a message and never throws out of the click handler.
                myProcess.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    this,
                    HomepagePanelLocalization.FailedToStart + "\n" + command + "\n" + ex.Message + "\n" + HomepagePanelLocalization.PleaseReinstall,
                    HomepagePanelLocalization.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
            }
            myProcess.Dispose();
        }

        /// <summary>
        /// Updater Eventhandler
        /// </summary>
        /// <param name="sender">Sender Chain</param>
        /// <param name="e">Link Clicked Event Arg</param>
        private void UpdaterLinkLabelClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The updater is expected in the same folder as the running executable.
            this.StartProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\velbeLioUpdater.exe");
        }

        /// <summary>
        /// event handler for the Website link being clicked. 
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event data</param>
        private void SiteLabelClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.StartProcess("http://www.vendor.example/");
        }

        /// <summary>
        /// event handler for the Help link being clicked. 
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event data</param>
        private void HelpLabelClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Control Panel Navigation Click
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Handler</param>
        private void NavigationClick(object sender, EventArgs e)
        {
            // With no subscriber, a click does nothing and the panel stays visible.
            if (this.goToPageHandler != null)
            {
                // The panel hides before the handler runs and stays hidden even if no page is
                // shown.
                this.Visible = false;
                // The sender's Name becomes the page name, so a command link's name must match the
                // page it opens.
                string panelName = ((Control)sender).Name;

                // The two designer links have names that differ from their page names, so they are
                // mapped here.
                if (panelName == this.preferenceLabel.Name)
                {
                    panelName = "preferencesPanel";
                }

                if (panelName == this.diagLabel.Name)
                {
                    panelName = "diagPanel";
                }

                this.goToPageHandler(panelName);
            }
        }

        /// <summary>
        /// Add Command Link
        /// </summary>
        /// <param name="name">Label Name</param>
        /// <param name="buttonText">Button Text</param>
        /// <param name="description">Description</param>
        public void AddCommandLink(string name, string buttonText, string description)
        {
            CommandLink commandLink = new CommandLink(this.commandLinkPanel);
            commandLink.Font = SystemFonts.MessageBoxFont;
            commandLink.FlatStyle = FlatStyle.System;
            commandLink.Name = name;
            commandLink.Text = buttonText;
            commandLink.UseVisualStyleBackColor = true;
            commandLink.Margin = new Padding(0);
            commandLink.Click += new EventHandler(this.NavigationClick);
            commandLink.Dock = DockStyle.Fill;
            // Reading Handle creates the link's window before it joins the panel, so the theme
            // colour can be read.
            commandLink.BackColor = Theme.GetBackgroundColor(commandLink.Handle);
            commandLink.TabStop = true;

            ////Enforce the control size is the same as the parent editor control so the link is not too wide
            if (this.commandLinkPanel.Controls.Count == 0)
            {
                commandLink.MinimumSize = new Size(this.commandLinkPanel.Size.Width - this.commandLinkPanel.Padding.Left - this.commandLinkPanel.Padding.Right,
                    commandLink.Size.Height);
            }

            this.commandLinkPanel.Controls.Add(commandLink);
        }

        /// <summary>
        /// Remove a command link by its name
        /// </summary>
        /// <param name="name">Button Name</param>
        public void RemoveCommandLink(string name)
        {
            foreach (Control commandLink in this.commandLinkPanel.Controls)
            {
                if (commandLink.Name == name)
                {
                    // The break is needed because changing the collection while a foreach is still
                    // running over it throws. Only the first match is removed, and an unknown name
                    // does nothing.
                    this.commandLinkPanel.Controls.Remove(commandLink);
                    commandLink.Dispose();
                    break;
                }
            }
        }

        /// <summary>
        /// Handler for resizing Command Link Panels
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Handler</param>
        private void CommandLinkPanelSizeChanged(object sender, EventArgs e)
        {
            ////Enforce the control size is the same as the parent editor control so the link is not too wide
            if (this.commandLinkPanel.Controls.Count > 0)
            {
                // This keeps whichever control is now first in step. After the first link is
                // removed, the next one gets its width only on the next resize.
                this.commandLinkPanel.Controls[0].MinimumSize = new Size(this.commandLinkPanel.Size.Width - this.commandLinkPanel.Padding.Left - this.commandLinkPanel.Padding.Right,
                                                                           this.commandLinkPanel.Controls[0].Size.Height);
            }
        }

        private void ShowHelp()
        {
            // The help file name comes from resources and is looked for next to this assembly, not
            // the executable.
            string helpFilePath = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), HomepagePanelLocalization.HelpFileName);
            if (File.Exists(helpFilePath))
            {
                Help.ShowHelp(this, helpFilePath);
            }
            else
            {
                MessageBox.Show(string.Format(HomepagePanelLocalization.HelpFileNotFoundMessage, helpFilePath));
            }
        }

        /// <summary>
        /// Show the application help.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="hlpevent">
        /// The Help Event Arguments. The mouse position when the help command was invoked
        /// and other information about the help command.
        /// </param>
        private void HomePagePanel_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        /// <summary>
        /// called when this component is entered. By magic, some place the same event will be called when an
        /// underlying component is entered.
        /// </summary>
        /// <param name="sender">The sender (needed by .NET)</param>
        /// <param name="e">The arguments. Not used.</param>
        private void HomePagePanel_Enter(object sender, EventArgs e)
        {
            // Entering the panel moves focus to the command links.
            this.commandLinkPanel.Select();
        }
        
        private void commandLinkPanel_Enter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// called when the panel gets visible.
        /// </summary>
        /// <param name="sender">The sender (needed by .NET)</param>
        /// <param name="e">The arguments. Not used.</param>
        private void commandLinkPanel_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                // Visible here is the panel's own visibility, even though the event comes from the
                // link panel.
                Size = TopLevelControl.Size;
            }
        }

        /// <summary>
        /// The designer's LinkClicked subscriptions bind to this overload by signature, so the
        /// diagnostics and preferences links navigate only through the Click overload, once per
        /// click.
        /// </summary>
        private void NavigationClick(object sender, LinkLabelLinkClickedEventArgs e)
        {

        }
    }
}
