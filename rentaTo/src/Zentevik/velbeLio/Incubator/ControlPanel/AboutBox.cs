namespace Zentevik.velbeLio.Incubator.ControlPanel {

  using System;
  using System.Collections.Generic;
  using System.Reflection;
  using System.Windows.Forms;

  internal class AboutBox : Form {
    private System.ComponentModel.IContainer components;
    private TableLayoutPanel tableLayoutPanel;
    private PictureBox logoPictureBox;
    private Label labelProductName;
    private Label labelVersion;
    private Label labelCopyright;
    private TextBox textBoxDescription;
    private Button okButton;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The OK button carries DialogResult.Cancel and is the AcceptButton, so clicking it or
    /// pressing Enter closes the modal dialog.
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
      this.tableLayoutPanel = new TableLayoutPanel();
      this.logoPictureBox = new PictureBox();
      this.labelProductName = new Label();
      this.labelVersion = new Label();
      this.labelCopyright = new Label();
      this.textBoxDescription = new TextBox();
      this.okButton = new Button();
      this.tableLayoutPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
      this.SuspendLayout();
      // 
      // tableLayoutPanel
      // 
      resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
      this.tableLayoutPanel.Controls.Add(this.logoPictureBox, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.labelProductName, 1, 0);
      this.tableLayoutPanel.Controls.Add(this.labelVersion, 1, 1);
      this.tableLayoutPanel.Controls.Add(this.labelCopyright, 1, 2);
      this.tableLayoutPanel.Controls.Add(this.textBoxDescription, 0, 4);
      this.tableLayoutPanel.Controls.Add(this.okButton, 1, 5);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      // 
      // logoPictureBox
      // 
      resources.ApplyResources(this.logoPictureBox, "logoPictureBox");
      this.logoPictureBox.Name = "logoPictureBox";
      this.tableLayoutPanel.SetRowSpan(this.logoPictureBox, 4);
      this.logoPictureBox.TabStop = false;
      // 
      // labelProductName
      // 
      resources.ApplyResources(this.labelProductName, "labelProductName");
      this.labelProductName.MaximumSize = new System.Drawing.Size(0, 17);
      this.labelProductName.Name = "labelProductName";
      // 
      // labelVersion
      // 
      resources.ApplyResources(this.labelVersion, "labelVersion");
      this.labelVersion.MaximumSize = new System.Drawing.Size(0, 17);
      this.labelVersion.Name = "labelVersion";
      // 
      // labelCopyright
      // 
      resources.ApplyResources(this.labelCopyright, "labelCopyright");
      this.labelCopyright.MaximumSize = new System.Drawing.Size(0, 17);
      this.labelCopyright.Name = "labelCopyright";
      // 
      // textBoxDescription
      // 
      this.tableLayoutPanel.SetColumnSpan(this.textBoxDescription, 2);
      resources.ApplyResources(this.textBoxDescription, "textBoxDescription");
      this.textBoxDescription.Name = "textBoxDescription";
      this.textBoxDescription.ReadOnly = true;
      this.textBoxDescription.TabStop = false;
      // 
      // okButton
      // 
      resources.ApplyResources(this.okButton, "okButton");
      this.okButton.DialogResult = DialogResult.Cancel;
      this.okButton.Name = "okButton";
      // 
      // AboutBox
      // 
      this.AcceptButton = this.okButton;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.tableLayoutPanel);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AboutBox";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
      this.ResumeLayout(false);
    }

    public AboutBox() {
      InitializeComponent();
      this.labelProductName.Text = AssemblyProduct;
      // Appends to the text loaded from resources, so a resource text "Version" with informational
      // version 2.1 becomes "Version 2.1".
      this.labelVersion.Text += String.Format(" {0}", AssemblyProductVersionInfo);
      this.labelCopyright.Text = AssemblyCopyright;
    }

    /// <summary>
    /// Each call appends two line breaks after the existing description, then each text followed by
    /// a line break; an empty collection still adds the two breaks.
    /// </summary>
    public void SetCopyrights(ICollection<string> copyrights) {
      this.textBoxDescription.AppendText(Environment.NewLine);
      this.textBoxDescription.AppendText(Environment.NewLine);
      foreach (string copyright in copyrights) {
        this.textBoxDescription.AppendText(copyright);
        this.textBoxDescription.AppendText(Environment.NewLine);
      }
    }

    public string AssemblyVersion {
      get { 
        return Assembly.GetExecutingAssembly().GetName().Version.ToString(); 
      }
    }
    /// <summary>
    /// These properties return an empty string when the attribute is absent from the assembly.
    /// </summary>
    public string AssemblyProduct {
      get {
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
        if (attributes.Length == 0) {
          return "";
        }
        return ((AssemblyProductAttribute)attributes[0]).Product;
      }
    }
    public string AssemblyCopyright {
      get {
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
        if (attributes.Length == 0) {
          return "";
        }
        return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
      }
    }
    public string AssemblyProductVersionInfo {
      get {
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
        if (attributes.Length == 0) {
          return "";
        }
        return ((AssemblyInformationalVersionAttribute)attributes[0]).InformationalVersion;
      }
    }
  }


}
