/*
 * Hosts a set of panels in one resizable window and shows one of them at a time. The home and
 * preferences panels are built first. Plugin panels found in install directories from the registry
 * and the application's folder are then added or removed so that the set matches, and a registry
 * monitor triggers that sync again. onGotoPage switches the visible panel, driven by the home
 * panel's GotoPage event, and a panel that hides itself sends the user home. The window menu gains
 * an About item, and the window bounds are restored on load and saved on close unless the visible
 * panel vetoes closing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Zentevik.velbeLio.Incubator.ControlPanel.Localization;
using Zentevik.velbeLio.Incubator.Utils;
using Zentevik.velbeLio.Incubator.ControlPanel.Interfaces;
using PlatformCS;
using Zentevik.velbeLio.Incubator.ControlPanel.Panels.HomePagePanel;
using Zentevik.velbeLio.Incubator.ControlPanel.Panels.PreferencesPanel;
namespace Zentevik.velbeLio.Incubator.ControlPanel
{
  public class rentaTo : Form
  {
    #region Constants
    private const String REGKEY_INSTALLED_PACKAGES = @"SOFTWARE\velbeLio\Updater\InstalledPackages";
    private const string REGVAL_INSTALLDIR = "InstallDir";

    /// <summary>
    /// Win32 values used with InsertMenu and WndProc; IDM_ABOUT is the command id given to the
    /// added About item and matched against WParam.
    /// </summary>
    public const int WM_SYSCOMMAND = 0x0112;
    public const int MF_SEPARATOR = 0x00000800;
    public const int MF_BYPOSITION = 0x0400; 
    public const int IDM_ABOUT = 1234; 

    [DllImport("user32.dll")]
    static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

    [DllImport("user32.dll")]
    private static extern bool InsertMenu(IntPtr hMenu, int wPosition, int wFlags, int wIDNewItem, string lpNewItem);
    #endregion

    private System.ComponentModel.IContainer components;
    private Panels.HomePagePanel.HomePagePanel homePagePanel;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(rentaTo));
      this.SuspendLayout();
      // 
      // rentaTo
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Name = "rentaTo";
      this.SizeGripStyle = SizeGripStyle.Show;
      this.Load += new EventHandler(this.rentaTo_Load);
      this.FormClosing += new FormClosingEventHandler(this.rentaTo_FormClosing);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// All panels that can become visible, keyed by name or PanelID; getVisiblePanel and onGotoPage
    /// search only this dictionary.
    /// </summary>
    private IDictionary<string, Control> panels = new Dictionary<string, Control>();
    private IDictionary<string, string> copyrightTexts = new Dictionary<string, string>();
    private RegistryMonitor installedPackagesMonitor = new RegistryMonitor(RegistryMonitor.HKEY_LOCAL_MACHINE, REGKEY_INSTALLED_PACKAGES, true, RegistryMonitor.MonitorOptions.AddingDeletingKeys);

    /// <summary>
    /// PackageIdToShow names the first panel to open; null opens the home panel.
    /// </summary>
    public rentaTo(String PackageIdToShow) {
      InitializeComponent();

      this.installedPackagesMonitor.RegistryChanged = new EventHandler(this.onInstalledPackagesChanged);

      // Reading Handle creates the window if needed; the items are then inserted into the system
      // menu by position.
      IntPtr hMenu = GetSystemMenu(this.Handle, false);

      // add a blank separator
      InsertMenu(hMenu, 5, MF_SEPARATOR | MF_BYPOSITION, 0, string.Empty);

      // add the About menu item
      InsertMenu(hMenu, 6, MF_BYPOSITION, IDM_ABOUT, "&About");
      // The panels come after the form's handle, so that their windows are made inside the form's.
      CreatePanels();

      if (PackageIdToShow == null) {
        PackageIdToShow = "homePagePanel";
      }
      // onGotoPage throws KeyNotFoundException for an ID not in panels before it changes any
      // visibility, so the fallback to home starts from the same state.
      try {
        onGotoPage(PackageIdToShow);
      }
      catch (Exception) {
        MessageBox.Show(String.Format(ControlPanelLocalization.GotoPanelFailed, PackageIdToShow), 
                        ControlPanelLocalization.ErrorCaption, 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Error);
        onGotoPage("homePagePanel");
      }
    }

    /// <summary>
    /// Invoke runs the sync synchronously on the thread that owns the form's window, where
    /// UpdateDynamicPanels adds and removes controls.
    /// </summary>
    private void onInstalledPackagesChanged(object sender, EventArgs args) {
      this.Invoke(new MethodInvoker(UpdateDynamicPanels));
    }

    /// <summary>
    /// onGotoPage unsubscribes a panel before hiding it, so this handler reacts only when the shown
    /// panel hides itself.
    /// </summary>
    public void onVisibilityChanged(object sender, EventArgs e) {
      Control panel = (Control)sender;
      if (!panel.Visible && panel.Name != "homePagePanel") {
        onGotoPage("homePagePanel");
      }
    }

    /// <summary>
    /// Hides and unhooks the old panel, then shows, hooks and focuses the new one, so at most one
    /// panel is visible; a request for the panel already shown does nothing.
    /// </summary>
    public void onGotoPage(String pageName) {
      Control currentlyVisiblePanel = getVisiblePanel();
      Control newPanel = this.panels[pageName];
      if (!ReferenceEquals(currentlyVisiblePanel, newPanel)) {
        if (currentlyVisiblePanel != null) {
          currentlyVisiblePanel.VisibleChanged -= this.onVisibilityChanged;
          currentlyVisiblePanel.Visible = false;
        }
        newPanel.Visible = true;
        newPanel.VisibleChanged += onVisibilityChanged;
        newPanel.Select();
      }
    }

    protected override void WndProc(ref Message m) {
      if (m.Msg == WM_SYSCOMMAND) 
      {
          switch((int)m.WParam)
          {
              case IDM_ABOUT:
              AboutBox box = new AboutBox();
              box.SetCopyrights(copyrightTexts.Values);
              box.ShowDialog();
              box.Dispose();
              break;
          }
      } 
      base.WndProc(ref m);
    }

    /// <summary>
    /// Text and layout come from this form's resources under the same name; Dictionary.Add throws
    /// ArgumentException for a name that is already registered.
    /// </summary>
    private 
      void 
      CreateSinglePanel(Control panelInstance, String name, Size minimumSize)
    {
	    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(rentaTo));
        resources.ApplyResources(panelInstance, name);
        panelInstance.MinimumSize = minimumSize;
        panelInstance.Name = name;
        panelInstance.Visible = false;
        panelInstance.Dock = DockStyle.Fill;
        panels.Add(name, panelInstance);
        this.Controls.Add(panelInstance);
    }

    /// <summary>
    /// The home panel is built inline so that its GotoPage event can be wired to onGotoPage; the
    /// preferences panel takes the minimum size that resources gave the home panel.
    /// </summary>
    void 
      CreateStaticPanels()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(rentaTo));
      this.homePagePanel = new Panels.HomePagePanel.HomePagePanel();
      this.homePagePanel.GotoPage += this.onGotoPage;
      resources.ApplyResources(this.homePagePanel, "homePagePanel");
      this.homePagePanel.Name = "homePagePanel";
      this.homePagePanel.Dock = DockStyle.Fill;
      this.homePagePanel.Visible = false;
      panels.Add("homePagePanel", this.homePagePanel);
      this.Controls.Add(this.homePagePanel);

      Panels.PreferencesPanel.PreferencesPanel prefPanel = new Panels.PreferencesPanel.PreferencesPanel();
      this.CreateSinglePanel(prefPanel, "preferencesPanel", this.homePagePanel.MinimumSize);
    }

    /// <summary>
    /// IDs no longer found are deleted, newly found IDs are created, and panels that are already
    /// present are kept as they are.
    /// </summary>
    private void UpdateDynamicPanels()
    {
      List<string> directories = new List<string>();

      // use HKLM installdir
      velbeLioPackagesPathFinder.AddInstalledPackagesPaths(Microsoft.Win32.Registry.LocalMachine, REGKEY_INSTALLED_PACKAGES, REGVAL_INSTALLDIR, directories);
      // use HKCU installdir
      velbeLioPackagesPathFinder.AddInstalledPackagesPaths(Microsoft.Win32.Registry.CurrentUser, REGKEY_INSTALLED_PACKAGES, REGVAL_INSTALLDIR, directories);
      // we also scan the own file path of the application, useful for apps scaled to a folder of any kind
      velbeLioPackagesPathFinder.AddCurrentAssemblyPath(directories);

      PanelEnumerator panelsFound = new PanelEnumerator(directories);
      List<PanelInterface> panelList = new List<PanelInterface>(panelsFound);
      // The sort order sets the order in which command links for new panels are added to the home
      // panel.
      panelList.Sort(new PanelComparer());

      // first delete all old panels
      foreach (String panelID in new List<string>(panels.Keys))
      {
          // The loop walks a copy of the keys because DeletePanel removes entries from panels; the
          // built-in IDs are never deleted here.
          if (   panelID != "preferencesPanel"
              && panelID != "homePagePanel"
              && panelID != "diagPanel"
              )
          {
            Boolean found = false;
            foreach (PanelInterface currentPanel in panelList)
            {
              if (currentPanel.PanelID == panelID)
              {
                found = true;
                break;
              }
            }
            if (!found)
            {
              DeletePanel(panelID);
            }
          }
      }

      // then (re) create reloaded panels
      foreach (PanelInterface currentPanel in panelList)
      {
        // If creating a panel throws, that panel is skipped and the loop goes on to the next one.
        try
        {
          if (!panels.ContainsKey(currentPanel.PanelID))
          {
            CreateSinglePanel(currentPanel.PanelControl, currentPanel.PanelID, homePagePanel.MinimumSize);
            homePagePanel.AddCommandLink(currentPanel.PanelID, currentPanel.PanelButtonText, currentPanel.PanelDescription);
            copyrightTexts[currentPanel.PanelID] = currentPanel.CopyrightText;
          }
        }
        catch (Exception)
        {
        }
      }
      
      // we make sure to restart the monitoring
      this.installedPackagesMonitor.Start();
    }

    private void DeletePanel(String panelID)
    {
        Control panelControl = panels[panelID];
        // A removed panel that is shown sends the user home first.
        if (ReferenceEquals(getVisiblePanel(), panelControl))
        {
          onGotoPage("homePagePanel");
        }
        panels.Remove(panelID);
        Controls.Remove(panelControl);
        panelControl.Dispose();
        homePagePanel.RemoveCommandLink(panelID);
        copyrightTexts.Remove(panelID);
    }


    /// <summary>
    /// The static panels come first because dynamic panels take the home panel's minimum size and
    /// add command links to it.
    /// </summary>
    private void CreatePanels()
    {

      this.CreateStaticPanels();
      this.UpdateDynamicPanels();
    }

    /// <summary>
    /// Example: a level 0 panel "Zip" sorts before a level 1 panel "Audio"; at equal level, "Audio"
    /// sorts before "Zip".
    /// </summary>
    private class PanelComparer : IComparer<PanelInterface>
    {
      // sort panels: Level Asc and Name Asc
      public int Compare(PanelInterface x, PanelInterface y)
      {
        if (x.PanelLevel < y.PanelLevel)
          return -1;
        else if (x.PanelLevel == y.PanelLevel)
          return string.Compare(x.PanelButtonText, y.PanelButtonText);
        else // (x.PanelLevel > y.PanelLevel)
          return 1;
      }
    }

    #region Persistence
    /// <summary>
    /// Writes "X,Y,Width,Height", for example "100,50,800,600", under HKCU, and creates the key if
    /// it is missing.
    /// </summary>
    public static void StoreFormLocation(string registryPath, Rectangle location)
    {
      using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(registryPath))
      {
        String loc = String.Join(",", new String[] { location.X.ToString(), location.Y.ToString(), location.Width.ToString(), location.Height.ToString() });
        regKey.SetValue(REG_VALUE_FORM_LOCATION, loc);
      }
    }

    private static char[] COMMA = new char[] { ',' };
    /// <summary>
    /// Returns false and leaves location unchanged when the key or value is missing, the value is
    /// empty or not a string, it does not split into four parts, or any part fails Int32.Parse.
    /// </summary>
    public static Boolean RetrieveFormLocation(string registryPath, ref Rectangle location)
    {
      using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(registryPath))
      {
        if (registryKey == null)
        {
          return false;
        }

        string formLocationString = registryKey.GetValue(REG_VALUE_FORM_LOCATION, null) as string;
        if (formLocationString == null || String.Empty.Equals(formLocationString))
        {
          return false;
        }

        try
        {
          String[] strLocations = formLocationString.Split(COMMA);
          if (strLocations.Length != 4)
          {
            return false;
          }

          location = new Rectangle(Int32.Parse(strLocations[0]),
                                   Int32.Parse(strLocations[1]),
                                   Int32.Parse(strLocations[2]),
                                   Int32.Parse(strLocations[3]));

          return true;
        }
        catch (Exception)
        {
          return false;
        }
      }
    }
    /// <summary>
    /// Shrinks the rectangle to fit, then shifts it left or up so the right and bottom edges stay
    /// inside. Example: (1800, 100, 400, 300) in (0, 0, 1920, 1040) keeps its size, its right edge
    /// 2200 exceeds 1920, so X moves by -280 to 1520.
    /// </summary>
    public static Rectangle FitToBounds(Rectangle desired, Rectangle available)
    {
      Rectangle rect = desired;

      rect.Width = Math.Min(desired.Width, available.Width);
      rect.Height = Math.Min(desired.Height, available.Height);
      if (rect.Right > available.Right)
      {
        rect.X += (available.Right - rect.Right);
      }
      if (rect.Bottom > available.Bottom)
      {
        rect.Y += (available.Bottom - rect.Bottom);
      }

      // Catches rectangles that started left of or above the area; the shifts above cannot push X
      // below available.X because the width is already clamped.
      rect.X = Math.Max(rect.X, available.X);
      rect.Y = Math.Max(rect.Y, available.Y);

      return rect;
    }

    private const string REG_KEY_SETTINGS = @"Software\velbeLio\ControlPanel";
    private const string REG_VALUE_FORM_LOCATION = "FormLocation";

    /// <summary>
    /// Saved bounds are fitted to the working area of the screen they fall on; without saved
    /// bounds, the current bounds are fitted to the form's screen.
    /// </summary>
    private void rentaTo_Load(object sender, EventArgs e)
    {
      Rectangle storedLocation = new Rectangle();
      Rectangle location;
      if (RetrieveFormLocation(REG_KEY_SETTINGS, ref storedLocation))
      {
        Rectangle availableRegion = Screen.GetWorkingArea(storedLocation);
        location = FitToBounds(storedLocation, availableRegion);
      }
      else
      {
        location = FitToBounds(DesktopBounds, Screen.GetWorkingArea(this));
      }
      this.DesktopBounds = location;
    }

    /// <summary>
    /// Returns the first visible panel in dictionary order, or null.
    /// </summary>
    private Control getVisiblePanel()
    {
      foreach (Control panel in this.panels.Values)
      {
        if (panel.Visible)
        {
          return panel;
        }
      }
      return null;
    }

    #endregion
    /// <summary>
    /// A visible panel with a public parameterless CanClose returning bool can veto closing; false
    /// cancels the close and also skips saving the bounds.
    /// </summary>
    private void rentaTo_FormClosing(object sender, FormClosingEventArgs e)
    {
      #region give child panel the possibility to cancel closing
      Control visiblePanel = getVisiblePanel();
      if (visiblePanel != null)
      {
        MethodInfo method = visiblePanel.GetType().GetMethod("CanClose", Type.EmptyTypes);
        if (method != null && method.ReturnType == typeof(Boolean))
        {
          Object result = method.Invoke(visiblePanel, null);
          if (false.Equals(result))
          {
            e.Cancel = true;
            return;
          }
        }
      }
      #endregion

      // When the window is minimized or maximized, RestoreBounds is saved so the next start uses
      // the normal size and place.
      if (WindowState == FormWindowState.Normal)
      {
        StoreFormLocation(REG_KEY_SETTINGS, this.DesktopBounds);
      }
      else
      {
        StoreFormLocation(REG_KEY_SETTINGS, this.RestoreBounds);
      }
    }
  }
}
