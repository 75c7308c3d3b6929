namespace Zentevik.velbeLio.Incubator.ControlPanel.Panels.HomePagePanel
{
    public partial class HomePagePanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel TaskLinkPanel;
        private System.Windows.Forms.PictureBox velbeLioLogo;
        private System.Windows.Forms.LinkLabel siteLabel;
        private System.Windows.Forms.LinkLabel preferenceLabel;
        private System.Windows.Forms.LinkLabel updateLabel;
        private System.Windows.Forms.LinkLabel helpLabel;
        private System.Windows.Forms.Label explainLabel;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Panel headerPanel;
        private System.Windows.Forms.FlowLayoutPanel commandLinkPanel;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.LinkLabel diagLabel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HomePagePanel));
            this.TaskLinkPanel = new System.Windows.Forms.Panel();
            this.diagLabel = new System.Windows.Forms.LinkLabel();
            this.siteLabel = new System.Windows.Forms.LinkLabel();
            this.preferenceLabel = new System.Windows.Forms.LinkLabel();
            this.updateLabel = new System.Windows.Forms.LinkLabel();
            this.helpLabel = new System.Windows.Forms.LinkLabel();
            this.velbeLioLogo = new System.Windows.Forms.PictureBox();
            this.explainLabel = new System.Windows.Forms.Label();
            this.titleLabel = new System.Windows.Forms.Label();
            this.headerPanel = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.commandLinkPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.TaskLinkPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.velbeLioLogo)).BeginInit();
            this.headerPanel.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // TaskLinkPanel
            // 
            resources.ApplyResources(this.TaskLinkPanel, "TaskLinkPanel");
            this.TaskLinkPanel.Controls.Add(this.diagLabel);
            this.TaskLinkPanel.Controls.Add(this.siteLabel);
            this.TaskLinkPanel.Controls.Add(this.preferenceLabel);
            this.TaskLinkPanel.Controls.Add(this.updateLabel);
            this.TaskLinkPanel.MinimumSize = new System.Drawing.Size(0, 133);
            this.TaskLinkPanel.Name = "TaskLinkPanel";
            // 
            // diagLabel
            // 
            resources.ApplyResources(this.diagLabel, "diagLabel");
            this.diagLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.diagLabel.LinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.diagLabel.Name = "diagLabel";
            this.diagLabel.TabStop = true;
            this.diagLabel.VisitedLinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.diagLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.NavigationClick);
            this.diagLabel.Click += new System.EventHandler(this.NavigationClick);
            // 
            // siteLabel
            // 
            resources.ApplyResources(this.siteLabel, "siteLabel");
            this.siteLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.siteLabel.LinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.siteLabel.Name = "siteLabel";
            this.siteLabel.TabStop = true;
            this.siteLabel.VisitedLinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.siteLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.SiteLabelClicked);
            // 
            // preferenceLabel
            // 
            resources.ApplyResources(this.preferenceLabel, "preferenceLabel");
            this.preferenceLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.preferenceLabel.LinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.preferenceLabel.Name = "preferenceLabel";
            this.preferenceLabel.TabStop = true;
            this.preferenceLabel.VisitedLinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.preferenceLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.NavigationClick);
            this.preferenceLabel.Click += new System.EventHandler(this.NavigationClick);
            // 
            // updateLabel
            // 
            resources.ApplyResources(this.updateLabel, "updateLabel");
            this.updateLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.updateLabel.LinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.updateLabel.Name = "updateLabel";
            this.updateLabel.TabStop = true;
            this.updateLabel.VisitedLinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.updateLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.UpdaterLinkLabelClicked);
            // 
            // helpLabel
            // 
            resources.ApplyResources(this.helpLabel, "helpLabel");
            this.helpLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.helpLabel.LinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.helpLabel.Name = "helpLabel";
            this.helpLabel.TabStop = true;
            this.helpLabel.VisitedLinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.helpLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HelpLabelClicked);
            // 
            // velbeLioLogo
            // 
            resources.ApplyResources(this.velbeLioLogo, "velbeLioLogo");
            this.velbeLioLogo.Name = "velbeLioLogo";
            this.velbeLioLogo.TabStop = false;
            // 
            // explainLabel
            // 
            resources.ApplyResources(this.explainLabel, "explainLabel");
            this.explainLabel.Name = "explainLabel";
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.ForeColor = System.Drawing.Color.FromArgb(0, 51, 153);
            this.titleLabel.Name = "titleLabel";
            // 
            // headerPanel
            // 
            resources.ApplyResources(this.headerPanel, "headerPanel");
            this.headerPanel.Controls.Add(this.flowLayoutPanel1);
            this.headerPanel.Controls.Add(this.titleLabel);
            this.headerPanel.Controls.Add(this.velbeLioLogo);
            this.headerPanel.MinimumSize = new System.Drawing.Size(500, 60);
            this.headerPanel.Name = "headerPanel";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.explainLabel);
            this.flowLayoutPanel1.Controls.Add(this.helpLabel);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // commandLinkPanel
            // 
            resources.ApplyResources(this.commandLinkPanel, "commandLinkPanel");
            this.commandLinkPanel.BackColor = System.Drawing.SystemColors.Window;
            this.commandLinkPanel.MinimumSize = new System.Drawing.Size(300, 300);
            this.commandLinkPanel.Name = "commandLinkPanel";
            this.commandLinkPanel.VisibleChanged += new System.EventHandler(this.commandLinkPanel_VisibleChanged);
            this.commandLinkPanel.Enter += new System.EventHandler(this.commandLinkPanel_Enter);
            this.commandLinkPanel.SizeChanged += new System.EventHandler(this.CommandLinkPanelSizeChanged);
            // 
            // HomePagePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.commandLinkPanel);
            this.Controls.Add(this.headerPanel);
            this.Controls.Add(this.TaskLinkPanel);
            this.Name = "HomePagePanel";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HomePagePanel_HelpRequested);
            this.Enter += new System.EventHandler(this.HomePagePanel_Enter);
            this.TaskLinkPanel.ResumeLayout(false);
            this.TaskLinkPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.velbeLioLogo)).EndInit();
            this.headerPanel.ResumeLayout(false);
            this.headerPanel.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
