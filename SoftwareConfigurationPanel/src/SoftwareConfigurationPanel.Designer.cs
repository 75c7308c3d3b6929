namespace SoftwareConfigurationPanel
{
    partial class SoftwareConfigurationPanel
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Panel buttonPanel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoftwareConfigurationPanel));
            System.Windows.Forms.Panel mainPanel;
            System.Windows.Forms.Panel gameListPanelPanel;
            System.Windows.Forms.Panel gameListPanel;
            System.Windows.Forms.Panel headerPanel;
            System.Windows.Forms.PictureBox pictureBox1;
            System.Windows.Forms.Panel gameDetailsPanelPanel;
            System.Windows.Forms.Panel softwareDetailsInfoPanel;
            System.Windows.Forms.Panel gameLabelsPanel;
            System.Windows.Forms.Panel gameIconPanel;
            this.cancelButton = new System.Windows.Forms.Button();
            this.gameList = new System.Windows.Forms.ListView();
            this.titleColum = new System.Windows.Forms.ColumnHeader();
            this.publisherColumn = new System.Windows.Forms.ColumnHeader();
            this.dateColumn = new System.Windows.Forms.ColumnHeader();
            this.effectsColumn = new System.Windows.Forms.ColumnHeader();
            this.gameIconList = new System.Windows.Forms.ImageList(this.components);
            this.marginPanel = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.subtitleLabel = new System.Windows.Forms.Label();
            this.helpLabel = new System.Windows.Forms.LinkLabel();
            this.titleLabel = new System.Windows.Forms.Label();
            this.gameDetailsBox = new System.Windows.Forms.GroupBox();
            this.gameDetailsPanel = new System.Windows.Forms.Panel();
            this.GameDetailsLeftPanel = new System.Windows.Forms.Panel();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.gameVersion = new System.Windows.Forms.Label();
            this.gamePublisher = new System.Windows.Forms.Label();
            this.gameTitleLabel = new System.Windows.Forms.Label();
            this.gameIcon = new System.Windows.Forms.PictureBox();
            this.effectsLabel = new System.Windows.Forms.Label();
            this.selectProfilePanel = new System.Windows.Forms.Panel();
            this.enableModCheckBox = new System.Windows.Forms.CheckBox();
            this.enableCheckBox = new System.Windows.Forms.CheckBox();
            this.selectProfileLabel = new System.Windows.Forms.Label();
            this.profileCombo = new System.Windows.Forms.ComboBox();
            this.rumblePicture = new System.Windows.Forms.PictureBox();
            this.fanPicture = new System.Windows.Forms.PictureBox();
            this.lightPicture = new System.Windows.Forms.PictureBox();
            this.labelEmbedded = new System.Windows.Forms.Label();
            this.updateUITimer = new System.Windows.Forms.Timer(this.components);
            buttonPanel = new System.Windows.Forms.Panel();
            mainPanel = new System.Windows.Forms.Panel();
            gameListPanelPanel = new System.Windows.Forms.Panel();
            gameListPanel = new System.Windows.Forms.Panel();
            headerPanel = new System.Windows.Forms.Panel();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            gameDetailsPanelPanel = new System.Windows.Forms.Panel();
            softwareDetailsInfoPanel = new System.Windows.Forms.Panel();
            gameLabelsPanel = new System.Windows.Forms.Panel();
            gameIconPanel = new System.Windows.Forms.Panel();
            buttonPanel.SuspendLayout();
            mainPanel.SuspendLayout();
            gameListPanelPanel.SuspendLayout();
            gameListPanel.SuspendLayout();
            headerPanel.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            this.gameDetailsBox.SuspendLayout();
            gameDetailsPanelPanel.SuspendLayout();
            this.gameDetailsPanel.SuspendLayout();
            this.GameDetailsLeftPanel.SuspendLayout();
            softwareDetailsInfoPanel.SuspendLayout();
            gameLabelsPanel.SuspendLayout();
            gameIconPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gameIcon)).BeginInit();
            this.selectProfilePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rumblePicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fanPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lightPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonPanel
            // 
            buttonPanel.BackColor = System.Drawing.SystemColors.Control;
            buttonPanel.Controls.Add(this.cancelButton);
            resources.ApplyResources(buttonPanel, "buttonPanel");
            buttonPanel.Name = "buttonPanel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // mainPanel
            // 
            mainPanel.Controls.Add(gameListPanelPanel);
            mainPanel.Controls.Add(headerPanel);
            mainPanel.Controls.Add(this.gameDetailsBox);
            resources.ApplyResources(mainPanel, "mainPanel");
            mainPanel.Name = "mainPanel";
            // 
            // gameListPanelPanel
            // 
            gameListPanelPanel.Controls.Add(gameListPanel);
            gameListPanelPanel.Controls.Add(this.marginPanel);
            resources.ApplyResources(gameListPanelPanel, "gameListPanelPanel");
            gameListPanelPanel.Name = "gameListPanelPanel";
            // 
            // gameListPanel
            // 
            gameListPanel.Controls.Add(this.gameList);
            resources.ApplyResources(gameListPanel, "gameListPanel");
            gameListPanel.Name = "gameListPanel";
            // 
            // gameList
            // 
            this.gameList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.titleColum,
            this.publisherColumn,
            this.dateColumn,
            this.effectsColumn});
            resources.ApplyResources(this.gameList, "gameList");
            this.gameList.FullRowSelect = true;
            this.gameList.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("gameList.Groups"))),
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("gameList.Groups1"))),
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("gameList.Groups2"))),
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("gameList.Groups3"))),
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("gameList.Groups4")))});
            this.gameList.HideSelection = false;
            this.gameList.MultiSelect = false;
            this.gameList.Name = "gameList";
            this.gameList.OwnerDraw = true;
            this.gameList.ShowItemToolTips = true;
            this.gameList.SmallImageList = this.gameIconList;
            this.gameList.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.gameList.UseCompatibleStateImageBehavior = false;
            this.gameList.View = System.Windows.Forms.View.Details;
            this.gameList.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.gameList_DrawColumnHeader);
            this.gameList.Resize += new System.EventHandler(this.gameList_Resize);
            this.gameList.SelectedIndexChanged += new System.EventHandler(this.gameList_SelectedIndexChanged);
            this.gameList.Enter += new System.EventHandler(this.gameList_Enter);
            this.gameList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.gameList_ColumnClick);
            this.gameList.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.gameList_DrawSubItem);
            // 
            // titleColum
            // 
            resources.ApplyResources(this.titleColum, "titleColum");
            // 
            // publisherColumn
            // 
            resources.ApplyResources(this.publisherColumn, "publisherColumn");
            // 
            // dateColumn
            // 
            resources.ApplyResources(this.dateColumn, "dateColumn");
            // 
            // effectsColumn
            // 
            resources.ApplyResources(this.effectsColumn, "effectsColumn");
            // 
            // gameIconList
            // 
            this.gameIconList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("gameIconList.ImageStream")));
            this.gameIconList.TransparentColor = System.Drawing.Color.Transparent;
            this.gameIconList.Images.SetKeyName(0, "cod4.ico");
            this.gameIconList.Images.SetKeyName(1, "gdf.ico");
            // 
            // marginPanel
            // 
            resources.ApplyResources(this.marginPanel, "marginPanel");
            this.marginPanel.Name = "marginPanel";
            // 
            // headerPanel
            // 
            headerPanel.Controls.Add(this.flowLayoutPanel1);
            headerPanel.Controls.Add(pictureBox1);
            headerPanel.Controls.Add(this.titleLabel);
            resources.ApplyResources(headerPanel, "headerPanel");
            headerPanel.Name = "headerPanel";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.subtitleLabel);
            this.flowLayoutPanel1.Controls.Add(this.helpLabel);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // subtitleLabel
            // 
            resources.ApplyResources(this.subtitleLabel, "subtitleLabel");
            this.subtitleLabel.Name = "subtitleLabel";
            // 
            // helpLabel
            // 
            resources.ApplyResources(this.helpLabel, "helpLabel");
            this.helpLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.helpLabel.LinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.helpLabel.Name = "helpLabel";
            this.helpLabel.TabStop = true;
            this.helpLabel.VisitedLinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.helpLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.helpLabel_LinkClicked);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.InitialImage = null;
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.ForeColor = System.Drawing.Color.FromArgb(0, 51, 153);
            this.titleLabel.Name = "titleLabel";
            // 
            // gameDetailsBox
            // 
            this.gameDetailsBox.Controls.Add(gameDetailsPanelPanel);
            resources.ApplyResources(this.gameDetailsBox, "gameDetailsBox");
            this.gameDetailsBox.Name = "gameDetailsBox";
            this.gameDetailsBox.TabStop = false;
            // 
            // gameDetailsPanelPanel
            // 
            gameDetailsPanelPanel.Controls.Add(this.gameDetailsPanel);
            resources.ApplyResources(gameDetailsPanelPanel, "gameDetailsPanelPanel");
            gameDetailsPanelPanel.Name = "gameDetailsPanelPanel";
            // 
            // gameDetailsPanel
            // 
            this.gameDetailsPanel.Controls.Add(this.GameDetailsLeftPanel);
            this.gameDetailsPanel.Controls.Add(this.effectsLabel);
            this.gameDetailsPanel.Controls.Add(this.selectProfilePanel);
            resources.ApplyResources(this.gameDetailsPanel, "gameDetailsPanel");
            this.gameDetailsPanel.Name = "gameDetailsPanel";
            // 
            // GameDetailsLeftPanel
            // 
            this.GameDetailsLeftPanel.Controls.Add(softwareDetailsInfoPanel);
            resources.ApplyResources(this.GameDetailsLeftPanel, "GameDetailsLeftPanel");
            this.GameDetailsLeftPanel.Name = "GameDetailsLeftPanel";
            // 
            // softwareDetailsInfoPanel
            // 
            softwareDetailsInfoPanel.Controls.Add(gameLabelsPanel);
            softwareDetailsInfoPanel.Controls.Add(gameIconPanel);
            resources.ApplyResources(softwareDetailsInfoPanel, "softwareDetailsInfoPanel");
            softwareDetailsInfoPanel.Name = "softwareDetailsInfoPanel";
            // 
            // gameLabelsPanel
            // 
            gameLabelsPanel.Controls.Add(this.linkLabel);
            gameLabelsPanel.Controls.Add(this.gameVersion);
            gameLabelsPanel.Controls.Add(this.gamePublisher);
            gameLabelsPanel.Controls.Add(this.gameTitleLabel);
            resources.ApplyResources(gameLabelsPanel, "gameLabelsPanel");
            gameLabelsPanel.Name = "gameLabelsPanel";
            // 
            // linkLabel
            // 
            this.linkLabel.ActiveLinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            resources.ApplyResources(this.linkLabel, "linkLabel");
            this.linkLabel.LinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.TabStop = true;
            this.linkLabel.VisitedLinkColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // gameVersion
            // 
            this.gameVersion.AutoEllipsis = true;
            resources.ApplyResources(this.gameVersion, "gameVersion");
            this.gameVersion.Name = "gameVersion";
            // 
            // gamePublisher
            // 
            this.gamePublisher.AutoEllipsis = true;
            resources.ApplyResources(this.gamePublisher, "gamePublisher");
            this.gamePublisher.Name = "gamePublisher";
            // 
            // gameTitleLabel
            // 
            this.gameTitleLabel.AutoEllipsis = true;
            resources.ApplyResources(this.gameTitleLabel, "gameTitleLabel");
            this.gameTitleLabel.Name = "gameTitleLabel";
            // 
            // gameIconPanel
            // 
            gameIconPanel.Controls.Add(this.gameIcon);
            resources.ApplyResources(gameIconPanel, "gameIconPanel");
            gameIconPanel.Name = "gameIconPanel";
            // 
            // gameIcon
            // 
            resources.ApplyResources(this.gameIcon, "gameIcon");
            this.gameIcon.Name = "gameIcon";
            this.gameIcon.TabStop = false;
            // 
            // effectsLabel
            // 
            resources.ApplyResources(this.effectsLabel, "effectsLabel");
            this.effectsLabel.Name = "effectsLabel";
            // 
            // selectProfilePanel
            // 
            this.selectProfilePanel.Controls.Add(this.enableModCheckBox);
            this.selectProfilePanel.Controls.Add(this.enableCheckBox);
            this.selectProfilePanel.Controls.Add(this.selectProfileLabel);
            this.selectProfilePanel.Controls.Add(this.profileCombo);
            this.selectProfilePanel.Controls.Add(this.rumblePicture);
            this.selectProfilePanel.Controls.Add(this.fanPicture);
            this.selectProfilePanel.Controls.Add(this.lightPicture);
            this.selectProfilePanel.Controls.Add(this.labelEmbedded);
            resources.ApplyResources(this.selectProfilePanel, "selectProfilePanel");
            this.selectProfilePanel.Name = "selectProfilePanel";
            // 
            // enableModCheckBox
            // 
            resources.ApplyResources(this.enableModCheckBox, "enableModCheckBox");
            this.enableModCheckBox.Name = "enableModCheckBox";
            this.enableModCheckBox.UseVisualStyleBackColor = true;
            this.enableModCheckBox.CheckedChanged += new System.EventHandler(this.enableModCheckBox_CheckedChanged);
            // 
            // enableCheckBox
            // 
            resources.ApplyResources(this.enableCheckBox, "enableCheckBox");
            this.enableCheckBox.Name = "enableCheckBox";
            this.enableCheckBox.UseVisualStyleBackColor = true;
            this.enableCheckBox.Click += new System.EventHandler(this.enableGameCheckBox_CheckedChanged);
            // 
            // selectProfileLabel
            // 
            resources.ApplyResources(this.selectProfileLabel, "selectProfileLabel");
            this.selectProfileLabel.Name = "selectProfileLabel";
            // 
            // profileCombo
            // 
            resources.ApplyResources(this.profileCombo, "profileCombo");
            this.profileCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.profileCombo.FormattingEnabled = true;
            this.profileCombo.Items.AddRange(new object[] {
            resources.GetString("profileCombo.Items"),
            resources.GetString("profileCombo.Items1")});
            this.profileCombo.Name = "profileCombo";
            this.profileCombo.SelectionChangeCommitted += new System.EventHandler(this.profileCombo_SelectionChangeCommitted);
            // 
            // rumblePicture
            // 
            resources.ApplyResources(this.rumblePicture, "rumblePicture");
            this.rumblePicture.Name = "rumblePicture";
            this.rumblePicture.TabStop = false;
            // 
            // fanPicture
            // 
            resources.ApplyResources(this.fanPicture, "fanPicture");
            this.fanPicture.Name = "fanPicture";
            this.fanPicture.TabStop = false;
            // 
            // lightPicture
            // 
            this.lightPicture.InitialImage = null;
            resources.ApplyResources(this.lightPicture, "lightPicture");
            this.lightPicture.Name = "lightPicture";
            this.lightPicture.TabStop = false;
            // 
            // labelEmbedded
            // 
            resources.ApplyResources(this.labelEmbedded, "labelEmbedded");
            this.labelEmbedded.Name = "labelEmbedded";
            // 
            // updateUITimer
            // 
            this.updateUITimer.Interval = 500;
            this.updateUITimer.Tick += new System.EventHandler(this.updateUITimer_Tick);
            // 
            // SoftwareConfigurationPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(mainPanel);
            this.Controls.Add(buttonPanel);
            this.MinimumSize = new System.Drawing.Size(400, 400);
            this.Name = "SoftwareConfigurationPanel";
            this.VisibleChanged += new System.EventHandler(this.ConfigurationPanel_VisibleChanged);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SoftwareConfigurationPanel_HelpRequested);
            this.Enter += new System.EventHandler(this.SoftwareConfigurationPanel_Enter);
            buttonPanel.ResumeLayout(false);
            mainPanel.ResumeLayout(false);
            gameListPanelPanel.ResumeLayout(false);
            gameListPanel.ResumeLayout(false);
            headerPanel.ResumeLayout(false);
            headerPanel.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            this.gameDetailsBox.ResumeLayout(false);
            gameDetailsPanelPanel.ResumeLayout(false);
            this.gameDetailsPanel.ResumeLayout(false);
            this.gameDetailsPanel.PerformLayout();
            this.GameDetailsLeftPanel.ResumeLayout(false);
            softwareDetailsInfoPanel.ResumeLayout(false);
            gameLabelsPanel.ResumeLayout(false);
            gameLabelsPanel.PerformLayout();
            gameIconPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gameIcon)).EndInit();
            this.selectProfilePanel.ResumeLayout(false);
            this.selectProfilePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rumblePicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fanPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lightPicture)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ImageList gameIconList;
        private System.Windows.Forms.Timer updateUITimer;
        public System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.GroupBox gameDetailsBox;
        private System.Windows.Forms.Panel gameDetailsPanel;
        private System.Windows.Forms.Label effectsLabel;
        private System.Windows.Forms.Panel selectProfilePanel;
        private System.Windows.Forms.PictureBox rumblePicture;
        private System.Windows.Forms.PictureBox fanPicture;
        private System.Windows.Forms.PictureBox lightPicture;
        private System.Windows.Forms.ComboBox profileCombo;
        private System.Windows.Forms.Label selectProfileLabel;
        private System.Windows.Forms.Panel marginPanel;
        private System.Windows.Forms.Panel GameDetailsLeftPanel;
        private System.Windows.Forms.PictureBox gameIcon;
        private System.Windows.Forms.Label gameVersion;
        private System.Windows.Forms.Label gamePublisher;
        private System.Windows.Forms.Label gameTitleLabel;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label subtitleLabel;
        private System.Windows.Forms.LinkLabel helpLabel;
        private System.Windows.Forms.Label labelEmbedded;
        private System.Windows.Forms.ListView gameList;
        private System.Windows.Forms.ColumnHeader titleColum;
        private System.Windows.Forms.ColumnHeader effectsColumn;
        private System.Windows.Forms.ColumnHeader publisherColumn;
        private System.Windows.Forms.ColumnHeader dateColumn;
        private System.Windows.Forms.CheckBox enableCheckBox;
        private System.Windows.Forms.LinkLabel linkLabel;
        private System.Windows.Forms.CheckBox enableModCheckBox;
    }
}
