/*
 * Lists installed games and applications, shows which light, fan and rumble effects each one's
 * selected profile supports, and lets the user pick, disable or restore a profile per title. When
 * the panel becomes visible it starts FxGen if it is available, subscribes to the manager's change
 * notifications and fills the list. A change notification is marshalled onto the UI thread and
 * arms a 500 ms timer that reloads the whole list after a short countdown. Selecting a row
 * rebuilds the details area in displayCurrentGame, and the profile combo and checkbox handlers
 * write the choice back to the game, refresh the row and icons, and record the last profile per
 * game id. That map is loaded from isolated storage in the constructor and saved when the panel
 * hides or a profile is committed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO.IsolatedStorage;

namespace SoftwareConfigurationPanel
{
    public partial class SoftwareConfigurationPanel : UserControl
    {
        /// <summary>
        /// True on the NT family with major version 6 or higher. The constructor uses it to choose
        /// between the window background with the Explorer list theme and the control background
        /// with a replacement bold title font.
        /// </summary>
        static private bool IsVistaOrLater
        {
            get
            {
                return ((Environment.OSVersion.Platform == System.PlatformID.Win32NT)
                        && (Environment.OSVersion.Version.Major >= 6));                
            }
        }
        /// <summary>
        /// Extra timer ticks to wait before a reload. With the 500 ms interval set in
        /// InitializeComponent, the reload runs on the third tick, about 1.5 s after the latest
        /// change, because each new change resets the count.
        /// </summary>
        const int updateUICountdownStart = 2;
        /// <summary>
        /// The same instance is installed as gameList.ListViewItemSorter, so gameList_ColumnClick
        /// only changes its fields and then reloads the list.
        /// </summary>
        ColumnComparer columnComparer = new ColumnComparer();
        
        /// <summary>
        /// Id of the game shown in the details area, the same string that is kept in each row's
        /// Tag. It is null when nothing is selected or the game has no interface, and the profile
        /// handlers return early when it is empty.
        /// </summary>
        private string selectedGameId;
        private int updateUICountdown;
        /// <summary>
        /// Game id mapped to a remembered profile name. It restores the combo selection, picks the
        /// profile to use when a game is re-enabled, and is persisted by saveLastProfileList.
        /// </summary>
        private Dictionary<string, string> lastProfileList = new Dictionary<string, string>();
        /// <summary>
        /// Once true, AutoSizeGameColumns returns at once and leaves every column width as it is.
        /// </summary>
        private bool gameListColumnResizeManually = false;
        /// <summary>
        /// The profile named "Disabled" found while filling the combo for a non-native game. It is
        /// kept out of the combo items and is what ProfileByName returns for empty or "Disabled"
        /// names.
        /// </summary>
        private NativeGameDataProvider.GameProfileInterface disabledProfile;
        /// <summary>
        /// Handler given to manager.StartMonitoring each time the panel becomes visible.
        /// </summary>
        private EventHandler gameDataChanged;
        
        private SoftwareConfigurationPanelManager manager = new SoftwareConfigurationPanelManager();

        /// <summary>
        /// Two icon tables indexed by effect support: index 0 holds the disabled icons and index 1
        /// the active ones, each keyed "light", "fan" and "rumble". GetEffectImage and the drawing
        /// code pick the table with 0 or 1.
        /// </summary>
        private IDictionary<string, Image>[] effectImages = new IDictionary<string, Image>[]
        {
            new Dictionary<string, Image>(),
            new Dictionary<string, Image>()
        };
        
        public SoftwareConfigurationPanel()
        {
            // Must run before InitializeComponent so that the resource manager there loads text
            // for the user's regional culture.
            System.Threading.Thread.CurrentThread.CurrentUICulture
                = System.Globalization.CultureInfo.CurrentCulture;

            InitializeComponent();
            // Assigning the sorter after the list exists makes every later Items.Add place rows
            // using columnComparer's current column and direction.
            gameList.ListViewItemSorter = columnComparer;

            if (IsVistaOrLater)
            {
                BackColor = SystemColors.Window;
                // Reading Handle creates the list's window if needed, and the uxtheme call gives
                // it the Explorer style.
                SetWindowTheme(this.gameList.Handle, "explorer", null);
            }
            else
            {
                BackColor = SystemColors.Control;

                // xp look better with arial 9 bold
                // we will use helevetica for better arial emulation
                Font newFont = new Font(new FontFamily("Helvetica"), 9, FontStyle.Bold);

                // Applies the bold 9 pt font to the title on the older look. Its colour and a 3 px
                // left shift follow.
                titleLabel.Font = newFont;
                titleLabel.ForeColor = SystemColors.ControlText;

                // after changing font it need some adjust (3 pixel left)
                titleLabel.Location = new Point(-3, titleLabel.Location.Y);
            }

            // Every effect name must be present in both tables, or GetEffectImage and DrawSubItem
            // throw KeyNotFoundException.
            effectImages[0].Add("light", Properties.Resources.icon_lights_disabled);
            effectImages[1].Add("light", Properties.Resources.icon_lights);
            effectImages[0].Add("fan", Properties.Resources.icon_fan_disabled);
            effectImages[1].Add("fan", Properties.Resources.icon_fan);
            effectImages[0].Add("rumble", Properties.Resources.icon_rumble_disabled);
            effectImages[1].Add("rumble", Properties.Resources.icon_rumble);

            // Any failure while loading leaves lastProfileList as the empty dictionary created by
            // its initializer.
            loadLastProfileList();
        }

        /// <summary>
        /// Native uxtheme entry point. A null id list applies only the named sub-application theme.
        /// </summary>
        [DllImport("uxtheme", CharSet = CharSet.Unicode)]
        public extern static Int32 SetWindowTheme(IntPtr hWnd,
            String textSubAppName, String textSubIdList);

        /// <summary>
        /// Orders two ListViewItems by the sub-item at Column and multiplies the result by
        /// Direction, where 1 is ascending and -1 descending. The date column compares the DateTime
        /// kept in the sub-item Tag, because short date text does not sort by time. Ties in any
        /// column other than the title fall back to the title text. Example: Column 1, Direction
        /// -1, both publishers "A", titles "X" and "Y". The first compare gives 0, the title
        /// compare gives a negative value, and the product is positive, so "Y" sorts first.
        /// </summary>
        private class ColumnComparer : System.Collections.IComparer
        {
            public int Column = 0;
            public int Direction = 1;
            public bool UseDateTime = false;

            public int Compare(object x, object y)
            {
                // Only int results are ever stored here, so the cast in the return loses nothing.
                long rv;
                if (UseDateTime)
                {
                    // Requires each row's date sub-item Tag to be a DateTime, which LoadGameList
                    // sets for every new row.
                    rv = System.DateTime.Compare(
                        (DateTime)((ListViewItem)x).SubItems[Column].Tag,
                        (DateTime)((ListViewItem)y).SubItems[Column].Tag
                    );
                }
                else
                {
                    // Culture-sensitive, case-sensitive string comparison of the visible cell
                    // text.
                    rv = String.Compare(
                        ((ListViewItem)x).SubItems[Column].Text,
                        ((ListViewItem)y).SubItems[Column].Text
                    );
                }

                // some times values are the same, 
                // sort by title than
                if (rv == 0 && Column != 0)
                {
                    rv = String.Compare(
                        ((ListViewItem)x).Text,
                        ((ListViewItem)y).Text
                        );
                }

                return Direction * (int)rv;
            }
        }

        /// <summary>
        /// Escape hides the panel, which runs the hide path in ConfigurationPanel_VisibleChanged.
        /// It then returns false so the key still goes on through normal processing. Other keys are
        /// left to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Visible = false;
                return false;    // Indicate the keypress was NOT handled.
            }
            
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Returns the active icon when the profile supports the effect and the disabled icon
        /// otherwise.
        /// </summary>
        Image GetEffectImage(NativeGameDataProvider.GameProfileInterface profile, string effectName)
        {
            int key = profile.SupportsEffect(effectName) ? 1 : 0;
            return effectImages[key][effectName];
        }

        /// <summary>
        /// Invoke runs the reload on the UI thread and blocks the notifying thread until it
        /// returns.
        /// </summary>
        private void HandleGameDataChanged(object sender, EventArgs args)
        {
            Invoke(new MethodInvoker(TriggerGameListReload));
        }

        private void TriggerGameListReload()
        {
            // a gameProfile was installed or removed, see if we have any new information
            if (this.Visible)
            {
                // Resets the countdown, so a burst of notifications ends in a single reload after
                // the last one.
                StartUpdateUITimer();
                // Registers a handler with the manager again after each notification it handles.
                manager.StartMonitoring(new EventHandler(HandleGameDataChanged));
            }
        }

        #region Helper Functions
        #region Custom Panel implementation
        /// <summary>
        /// These members let a host identify and describe the panel: a fixed id, localized button
        /// text and description, the notices text, and a fixed level of 10.
        /// </summary>
        public string PanelID
        {
            get { return "softwareConfigurationPanel"; }
        }

        public string PanelButtonText
        {
            get { return Localization.SoftwareConfigurationpanelLocalization.PanelButtonText; }
        }

        public string PanelDescription
        {
            get { return Localization.SoftwareConfigurationpanelLocalization.PanelDescription; }
        }

        public string CopyrightText
        {
            get
            {
                // Built on every read, and empty when FxGen is not installed.
                return determineCopyrightNotices();
            }
        }

        public int PanelLevel
        {
            get { return 10; }
        }

        #endregion Custom Panel implementation

        /// <summary>
        /// Builds third-party notices only when FxGen is installed. They point to a license file
        /// and a source archive inside FxGen's install folder, and the result is an empty string
        /// otherwise.
        /// </summary>
        private string determineCopyrightNotices()
        {
            string notices = "";

            // add some copyrights
            if (SoftwareConfigurationPanelManager.IsFxGenAvailable())
            {
                string licenseFile = System.IO.Path.Combine(SoftwareConfigurationPanelManager.InstallPathForFxGen(), "oss.rtf");
                string sourceCodeFile = System.IO.Path.Combine(SoftwareConfigurationPanelManager.InstallPathForFxGen(), "FileMap-2.0.2.zip");

                notices += "Portions of this software are derived from the Kiss FFT software which is copyright (c) 2003-2004, Jordan Example." + Environment.NewLine;
                notices += "This software uses Winterdom MemoryMappedFiles Library, COPYRIGHT(C) 2002, Alex Sample. The source code can be found in '" + sourceCodeFile + "'." + Environment.NewLine;
                notices += "Please see file '" + licenseFile + "' for detailed license information." + Environment.NewLine;
            }
            return notices;
        }

        /// <summary>
        /// Fills or refreshes the list between BeginUpdate and EndUpdate so it is repainted once.
        /// With clearGameList false, rows whose game is still available are kept and only their
        /// profile cell is updated. Rows for unavailable games are removed and rows for newly
        /// enumerated games are added, which keeps the sort order and selection stable. With true,
        /// every row is rebuilt and re-sorted by the comparer's current settings. Afterwards the
        /// details area is refreshed from the selection.
        /// </summary>
        private void LoadGameList(bool clearGameList)
        {
            // we only want to remove items if we are asked to do it. 
            // we want to keep the sorting order between games (and selected item) when user change profiles
            
            gameList.BeginUpdate();
            if (clearGameList)
            {
                // After clearing, every enumerated game goes through the new-row branch below.
                gameList.Items.Clear();
            }
            try 
            {
                // to update game list with minimum flicker we want to keep already installed items

                IDictionary<string, ListViewItem> existingItems =
                    new Dictionary<string, ListViewItem>(gameList.Items.Count);
                
                // Indexes the surviving rows by the game id kept in their Tag, so the pass over
                // the enumeration below can update them in place.
                foreach (ListViewItem item in gameList.Items)
                {
                    string id = (string)item.Tag;
                    if (manager.IsGameAvailable(id))
                    {
                        existingItems[id] = item;
                    }
                    else
                    {
                        item.Remove();
                    }
                }

                // Enumerated entries whose GameInterface is null get no row and no update.
                foreach (UIGameInfo app in manager.EnumerateApplications())
                {
                    NativeGameDataProvider.GameDataInterface game = app.GameInterface;
                    
                    if (game == null)
                    {
                        continue;       // game is not there any more
                    }

                    // new information
                    NativeGameDataProvider.GameProfileInterface profile = game.SelectedProfile;
                    
                    ListViewItem lvItem;

                    // An existing row gets only its profile cell refreshed. Title, publisher,
                    // date, group and tooltip keep their first values until a clearing reload.
                    if (existingItems.ContainsKey(game.Id))
                    {
                        // modify existing item
                        lvItem = existingItems[game.Id];


                        // maybe it was changed
                        lvItem.SubItems[effectsColumn.Index].Text = profile.Name;
                        lvItem.SubItems[effectsColumn.Index].Tag = profile;
                    }
                    else
                    {
                        // add new item
                        
                        // code/friendly name
                        lvItem = new ListViewItem(app.FriendlyName);
                        // add subitems
                        for (int i = 0; i < gameList.Columns.Count; i++)
                        {
                            // The item already has its text as sub-item 0, so after this loop it
                            // holds Columns.Count + 1 sub-items. That makes every column index
                            // safe to use below.
                            lvItem.SubItems.Add("");
                        }

                        lvItem.SubItems[publisherColumn.Index].Text = app.Publisher;
                        // The visible text uses the culture's short date format. The raw DateTime
                        // goes into the Tag for sorting.
                        lvItem.SubItems[dateColumn.Index].Text =
                            game.Date.ToShortDateString();

                        // set date tag
                        // cuz of format, the only solution is to store date 
                        // in a tag as a date time and compare it when sorting
                        lvItem.SubItems[dateColumn.Index].Tag = game.Date;

                        lvItem.SubItems[effectsColumn.Index].Text = profile.Name;
                        // The profile in this Tag is what gameList_DrawSubItem reads to draw the
                        // effect icons. A null Tag there means all effects are drawn as active.
                        lvItem.SubItems[effectsColumn.Index].Tag = profile;

                        // set back references to game
                        lvItem.Tag = game.Id;                        

                        // other info
                        lvItem.ToolTipText = game.Tooltip;

                        // Group names are matched case-insensitively after ToLower. "unknown" and
                        // any unlisted name leave groupKnown false, and screensavers share the
                        // games group.
                        bool groupKnown = true;

                        // check what group is selected
                        switch (app.Group.ToLower())
                        {
                            case "unknown":
                            default:
                                groupKnown = false;
                                break;
                            case "games":
                                lvItem.Group
                                    = gameList.Groups["gamesGroup"];
                                break;
                            case "applications":
                                lvItem.Group
                                    = gameList.Groups["applicationsGroup"];
                                break;
                            case "media players":
                                lvItem.Group
                                    = gameList.Groups["mediaPlayersGroup"];
                                break;
                            case "screensavers":
                                // have no group for screensavers - put it to the same as games
                                lvItem.Group
                                    = gameList.Groups["gamesGroup"];
                                break;
                        }

                        // still unknown - let's guess
                        if (!groupKnown)
                        {
                            // When the group is unknown, an app whose selected profile has one of
                            // these four genre names goes in the games group. Everything else goes
                            // in the unknown group.
                            if (profile.Name == "Real Time Strategy"
                                || profile.Name == "First-person Shooter"
                                || profile.Name == "Racer"
                                || profile.Name == "Role-playing Game"
                                )
                            {
                                lvItem.Group
                                    = gameList.Groups["gamesGroup"];
                            }
                            else
                            {
                                lvItem.Group
                                    = gameList.Groups["unknownGroup"];
                            }
                        }

                        // configure images
                        UpdateEffectIcons(profile);

                        // finally add new items
                        gameList.Items.Add(lvItem);
                    }
                    
                    // configure icon
                    // index is set even for existing items because the list of available images could change meanwhile
                    lvItem.ImageIndex = game.IconIndex(gameIconList);
                }
                
                // Recomputes widths for the new contents unless the user has resized a column.
                AutoSizeGameColumns();

            }
            finally
            {                
                // EndUpdate is in the finally block so painting resumes even if enumerating the
                // applications throws.
                gameList.EndUpdate();
            }

            // Called directly with null args, which the handler never reads, so the details match
            // whatever row is now selected.
            gameList_SelectedIndexChanged(gameList, null);

        }

        private void AutoSizeGameColumns()
        {
            AutoSizeGameColumns(true);
        }


        /// <summary>
        /// Sizes publisher to its content and date to its header, leaves effects at its designer
        /// width, and gives the title whatever remains. Example: list 600, publisher 150, date 80,
        /// effects 70, 3D border 2, scrollbar 17. The title gets 600 - 150 - 80 - 4 - 70 - 17 = 279
        /// px.
        /// </summary>
        private void AutoSizeGameColumns(bool allowShrink)
        {
            if (gameListColumnResizeManually)
            {
                return;
            }

            gameList.BeginUpdate();
            try
            {
                publisherColumn.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                dateColumn.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                
                int availableSize = gameList.Width
                                    - publisherColumn.Width
                                    - dateColumn.Width
                                    - 2 * SystemInformation.Border3DSize.Width
                                    - effectsColumn.Width
                                    - SystemInformation.VerticalScrollBarWidth;

                titleColum.Width = availableSize;
            }
            finally
            {
                gameList.EndUpdate();
            }
        }

        /// <summary>
        /// On show, it hooks the parent form's HelpRequested so F1 anywhere on the form opens help.
        /// It then starts FxGen if installed and reports a start failure in a message box, starts
        /// monitoring, and merges the list without clearing it. On hide it undoes the hook, stops
        /// monitoring and the reload timer, and stops FxGen unless the stored setting keeps it
        /// enabled. Last, it saves the profile map. With no parent form, no help hook is added.
        /// </summary>
        private void ConfigurationPanel_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                if (this.ParentForm != null)
                {
                    this.ParentForm.HelpRequested += this.SoftwareConfigurationPanel_HelpRequested;
                }

                bool enableFxGen = SoftwareConfigurationPanelManager.IsFxGenAvailable();

                if (enableFxGen)
                {
                    try
                    {
                        manager.StartFXGenIfNotRunning();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format(Localization.SoftwareConfigurationpanelLocalization.CannotStartFxGenProcess, ex.Message),
                        Localization.SoftwareConfigurationpanelLocalization.ErrorCaption,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                        enableFxGen = false;
                    }
                }

                gameDataChanged = new EventHandler(HandleGameDataChanged);
                manager.StartMonitoring(gameDataChanged);

                LoadGameList(false);
                gameList_SelectedIndexChanged(gameList, null);
            }
            else
            {
                if (this.ParentForm != null)
                {
                    this.ParentForm.HelpRequested -= this.SoftwareConfigurationPanel_HelpRequested;
                }

                // Stopping the monitor and the timer here means no reload runs while the panel is
                // hidden.
                manager.StopMonitoring();

                updateUITimer.Stop();
                updateUITimer.Enabled = false;

                // check velbeLio UX configuration
                if (!SoftwareConfigurationPanelManager.GetFxGenEnabled())
                {
                    // FxGen stays running after the panel hides only when GetFxGenEnabled returns
                    // true.
                    manager.stopFXGen();
                }

                saveLastProfileList();
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Visible = false;
        }
        
        /// <summary>
        /// Clears the details and hides every optional control, then fills them for the given game.
        /// A null info or null interface leaves selectedGameId null and selectProfilePanel hidden.
        /// A native game, other than one title excluded by name, shows the embedded label with
        /// light active and fan and rumble disabled. Unless a second excluded title is shown,
        /// ShowNativeInfo then marks all three active. Any other game gets a combo of its
        /// non-Disabled profiles, the enable checkbox and, where update info exists, either the mod
        /// checkbox or an update link. Finally the remembered profile is selected in the combo.
        /// </summary>
        private void displayCurrentGame(UIGameInfo gameInfo)
        {
            NativeGameDataProvider.GameDataInterface game = null;
            NativeGameDataProvider.GameProfileInterface selectedProfile = null;
            if (gameInfo != null)
            {
                game = gameInfo.GameInterface;
            }

            if (game != null)
            {
                selectedProfile = game.SelectedProfile;
            }

            HideAllInfo();

            // clear game information
            gameTitleLabel.Text = String.Empty;
            profileCombo.Text = String.Empty;
            profileCombo.Items.Clear();
            gamePublisher.Text = string.Empty;
            gameVersion.Text = string.Empty;
            gameIcon.Image = null;
            
            if (game == null)
            {
                selectedGameId = null;
                return;
            }

            selectedGameId = game.Id;
            
            // set some information about the now selected game
            gameTitleLabel.Text = gameInfo.FriendlyName;
            gamePublisher.Text = gameInfo.Publisher;
            SetGameVersion(gameInfo.Version);
            
            try
            {
                // Any exception while converting the icon is swallowed, leaving the picture empty.
                gameIcon.Image = game.Icon.ToBitmap();
            }
            catch 
            {
                // icon could be missing
            }

            if (game.IsNative && game.FriendlyName != "Windows Media Player")
            {
                labelEmbedded.Visible = true;

                lightPicture.Image = effectImages[1]["light"];
                fanPicture.Image = effectImages[0]["fan"];
                rumblePicture.Image = effectImages[0]["rumble"];

                // request to never expand Native panel
                if (game.FriendlyName != "velbeLio Fireflies")
                {
                    ShowNativeInfo();
                }
            }
            else
            {
                // add profiles
                disabledProfile = null;
                foreach (NativeGameDataProvider.GameProfileInterface profile in game.EnumerateProfiles())
                {
                    if (profile.Name != "Disabled")
                    {
                        profileCombo.Items.Add(profile);
                    }
                    else
                    {
                        disabledProfile = profile;
                    }
                }
                
                // True when the game has at least one profile other than "Disabled".
                bool visible = (0 < profileCombo.Items.Count);

                UpdateEffectIcons(selectedProfile);

                if (visible)
                {
                    // ShowFxGenInfo(false, false) enables the combo, so the lines after it must
                    // follow it to disable the combo again for a disabled game.
                    ShowFxGenInfo(false, false);

                    // The enable checkbox mirrors whether the current profile is something other
                    // than "Disabled", and the combo text shows that profile.
                    bool Enabled = selectedProfile.Name != "Disabled";
                    enableCheckBox.Checked = Enabled;
                    profileCombo.Enabled = Enabled;
                    profileCombo.Text = selectedProfile.ToString();
                }

                NativeGameDataProvider.GameUpdateInfo updateInfo = gameInfo.UpdateInfo;
                if (updateInfo != null)
                {
                    if (updateInfo.Installed)
                    {
                        enableModCheckBox.Visible = true;
                        enableModCheckBox.Enabled = visible;

                        // The mod counts as on when the game's profile is not "Disabled", or for
                        // one title compared by name. The mod checkbox is only changed when it is
                        // enabled and the enable checkbox disagrees with that value.
                        bool value = false;
                    
                        if (game.SelectedProfile.Name != "Disabled" ||
                            gameInfo.FriendlyName == "Far Cry")
                        {
                            value = true;
                        }

                        if (enableCheckBox.Checked != value && enableModCheckBox.Enabled)
                        {
                            enableModCheckBox.Checked = value;                        
                        }

                        if (visible)
                        {
                            // With the mod installed, the enable checkbox is hidden and the combo
                            // is disabled while the mod checkbox is checked.
                            ShowFxGenInfo(true, enableModCheckBox.Checked);
                        }

                        if (enableModCheckBox.Checked)
                            EnableAllEffectIcons();
                    }
                    else
                    {
                        // An update that is not installed is offered as a link. Its Tag keeps the
                        // update info that linkLabel_LinkClicked reads.
                        linkLabel.Visible = true;
                        linkLabel.Text = updateInfo.Description;
                        linkLabel.Tag = updateInfo;
                    }
                }
            }

            // Restores the remembered profile in the combo only. The game's selected profile is
            // not changed here.
            SetLastKnownProfileInCombo();
            
            // Shown for every game with an interface, even when it has no profiles.
            selectProfilePanel.Visible = true;
        }

        /// <summary>
        /// Selects the combo item whose Name equals the remembered name for the current game.
        /// Setting SelectedItem in code does not raise SelectionChangeCommitted, so nothing is
        /// written back to the game.
        /// </summary>
        private void SetLastKnownProfileInCombo()
        {
            if (string.IsNullOrEmpty(selectedGameId))
                return;

            UIGameInfo selectedGame = manager.GetGameById(selectedGameId);

            if (selectedGame != null)
            {
                if (lastProfileList.ContainsKey(selectedGame.Id))
                {
                    foreach (NativeGameDataProvider.GameProfileInterface item in profileCombo.Items)
                    {
                        if (item.Name == lastProfileList[selectedGame.Id])
                        {
                            profileCombo.SelectedItem = item;
                            break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Resets only visibility. Icons, texts and the combo's Enabled state are set separately by
        /// the callers.
        /// </summary>
        private void HideAllInfo()
        {
            labelEmbedded.Visible = false;
            selectProfileLabel.Visible = false;
            profileCombo.Visible = false;
            enableCheckBox.Visible = false;
            selectProfilePanel.Visible = false;
            linkLabel.Visible = false;
            enableModCheckBox.Visible = false;
        }

        /// <summary>
        /// Marks the list row and the detail icons as supporting all three effects.
        /// </summary>
        private void ShowNativeInfo()
        {
            labelEmbedded.Visible = true;

            EnableAllEffectIcons();
        }

        /// <summary>
        /// ModInstalled hides the enable checkbox, because the mod checkbox then takes its place.
        /// modUsed disables the combo.
        /// </summary>
        private void ShowFxGenInfo(bool ModInstalled, bool modUsed)
        {
            selectProfileLabel.Visible = true;
            profileCombo.Visible = true;
            enableCheckBox.Visible = !ModInstalled;
            profileCombo.Enabled = !modUsed;
        }

        /// <summary>
        /// Drops a leading "version" word, matched case-insensitively, by splitting into at most
        /// two space-separated parts and keeping the second. For example "Version 1.2.3" gives
        /// "1.2.3" and "version 2 beta" gives "2 beta". A lone "version" has one part and is kept.
        /// An empty result leaves the label blank, and a null version also leaves it blank.
        /// </summary>
        private void SetGameVersion(string version)
        {
            gameVersion.Text = string.Empty;

            if (version != null)
            {
                if (version.StartsWith("version", true, null))
                {
                    string[] parts = version.Split(new char[] { ' ' },
                        2, StringSplitOptions.RemoveEmptyEntries);

                    if (parts.Length > 1)
                    {
                        version = parts[parts.Length - 1];
                    }
                }

                if (string.Empty.Equals(version))
                {
                    return;
                }

                gameVersion.Text = Localization.SoftwareConfigurationpanelLocalization.VersionHeader + " " + version;
            }
        }

        /// <summary>
        /// With a selected row, it looks the game up by the id in the row's Tag. It shows the game
        /// if its interface still exists, or removes the row if not. With no selection it clears
        /// the details. Other methods also call it directly with null args.
        /// </summary>
        private void gameList_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListView listView = (ListView)sender;
            if (listView.SelectedItems.Count > 0)
            {
                UIGameInfo game = manager.GetGameById((string)listView.SelectedItems[0].Tag);

                if (game.GameInterface != null)
                {
                    displayCurrentGame(game);
                }
                else
                { 
                    // item is not available anymore
                    listView.Items.Remove(listView.SelectedItems[0]);
                }
            }
            else
            {
                displayCurrentGame(null);
            }
        }
        #endregion Helper Functions

        #region Design time
        /// <summary>
        /// Hosts the panel in a plain form sized to it for running outside a host. The panel starts
        /// hidden, and showing the form makes it visible, which runs its show path. Hiding it with
        /// Escape or Cancel closes the form.
        /// </summary>
        private static void Main()
        {
            Application.EnableVisualStyles();

            var container = new System.Windows.Forms.Form();
            var panel = new SoftwareConfigurationPanel();

            container.Size = panel.Size;
            panel.Dock = DockStyle.Fill;

            container.Controls.Add(panel);

            // Hidden before the close handler is attached, so this first hide cannot close the
            // form.
            panel.Visible = false;
            container.VisibleChanged += container_VisibleChanged;
            panel.VisibleChanged += panel_VisibleChanged;

            Application.Run(container);
        }

        /// <summary>
        /// Closes the host form when the panel is hidden. The cast requires the panel's parent to
        /// be a Form.
        /// </summary>
        static void panel_VisibleChanged(object sender, EventArgs e)
        {
            Control self = (Control)sender;
            // close logic
            if (!self.Visible)
            {
                ((Form)self.Parent).Close();
            }
        }

        /// <summary>
        /// Makes the form's first child, the panel, visible once the form itself is shown.
        /// </summary>
        static void container_VisibleChanged(object sender, EventArgs e)
        {
            if (((System.Windows.Forms.Form)sender).Visible)
            {
                ((System.Windows.Forms.Form)sender).Controls[0].Visible = true;
            }
        }

        #endregion

        /// <summary>
        /// Writes the checkbox state to the stored FxGen enabled setting that the hide path reads.
        /// </summary>
        private void enabledCheckbox_CheckedChanged(object sender, EventArgs e)
        {            
            SoftwareConfigurationPanelManager.SetFxGenEnabled(((CheckBox)sender).Checked); 
        }

        /// <summary>
        /// Runs only for user choices. It applies the chosen profile to the game, refreshes the
        /// detail icons and the list row, and remembers the profile's ToString text for this game.
        /// The map is saved even when no game is selected.
        /// </summary>
        private void profileCombo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(selectedGameId))
            {
                NativeGameDataProvider.GameProfileInterface profile = (NativeGameDataProvider.GameProfileInterface)((ComboBox)sender).SelectedItem;
                NativeGameDataProvider.GameDataInterface game = null;
                game = manager.GetGameById(selectedGameId).GameInterface;

                if (game != null)
                {
                    game.SelectedProfile = profile;
                    UpdateEffectIcons(profile);
                    updateGameListItem(selectedGameId, profile);

                    lastProfileList[selectedGameId] = profile.ToString ();
                }

                AutoSizeGameColumns(false);
            }
            saveLastProfileList();
        }

        /// <summary>
        /// Each icon is active or disabled according to whether the profile supports that effect.
        /// </summary>
        private void UpdateEffectIcons(NativeGameDataProvider.GameProfileInterface selectedProfile)
        {
            lightPicture.Image = GetEffectImage(selectedProfile, "light");
            fanPicture.Image = GetEffectImage(selectedProfile, "fan");
            rumblePicture.Image = GetEffectImage(selectedProfile, "rumble");
        }

        /// <summary>
        /// With no selected row it returns before touching anything. Otherwise it clears the row's
        /// profile Tag, so gameList_DrawSubItem draws all three icons active, and activates the
        /// detail icons.
        /// </summary>
        private void EnableAllEffectIcons() 
        {
            if (gameList.SelectedItems.Count < 1) return;

            gameList.SelectedItems[0].SubItems[effectsColumn.Index].Tag = null;

            // native and TotalCaptureNative have all effects implemented
            lightPicture.Image = effectImages[1]["light"];
            fanPicture.Image = effectImages[1]["fan"];
            rumblePicture.Image = effectImages[1]["rumble"];
        }

        /// <summary>
        /// Restarting the countdown on every call is what delays the reload until notifications
        /// stop.
        /// </summary>
        private void StartUpdateUITimer()
        {
            updateUICountdown = updateUICountdownStart;
            if (!updateUITimer.Enabled)
            {
                updateUITimer.Enabled = true;
            }
        }

        /// <summary>
        /// The countdown goes from 2 to 1 to 0 on the first two ticks. The third tick disables the
        /// timer and performs a clearing reload.
        /// </summary>
        private void updateUITimer_Tick(object sender, EventArgs e)
        {
            if (updateUICountdown == 0)
            {
                updateUITimer.Enabled = false;
                LoadGameList(true);
            }
            else
            {
                updateUICountdown--;
            }
        }

        /// <summary>
        /// Keeps the title column filling the list as it resizes, unless the user has sized columns
        /// by hand.
        /// </summary>
        private void gameList_Resize(object sender, EventArgs e)
        {
            AutoSizeGameColumns(false);
        }

        /// <summary>
        /// Sets the flag that stops AutoSizeGameColumns from changing widths.
        /// </summary>
        private void gameList_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            gameListColumnResizeManually = true;
        }

        /// <summary>
        /// Paints the effects cell as three 14 x 14 icons spaced 18 px apart, centered vertically,
        /// and lets every other cell draw itself. A null Tag draws all three active. One title
        /// compared by name draws only light active. Every other profile is drawn by its support
        /// for each effect. The cell's text, the profile name, is not drawn.
        /// </summary>
        private void gameList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            if (e.ColumnIndex == effectsColumn.Index)
            {
                Rectangle r = e.Bounds;
                // Example: a 20 px row gives a margin of 3, so the icons sit at left + 3, 21 and
                // 39 and at top + 3.
                int margin = (r.Height - 14) / 2;
                int imgTop = margin + e.Bounds.Top;
                int imgLeft = margin + e.Bounds.Left;

                NativeGameDataProvider.GameProfileInterface profile = 
                    (NativeGameDataProvider.GameProfileInterface)e.Item.SubItems[effectsColumn.Index].Tag;

                if (profile == null)
                {
                    e.Graphics.DrawImage(effectImages[1]["light"], imgLeft, imgTop, 14, 14);
                    imgLeft += 18;

                    e.Graphics.DrawImage(effectImages[1]["fan"], imgLeft, imgTop, 14, 14);                    
                    imgLeft += 18;

                    e.Graphics.DrawImage(effectImages[1]["rumble"], imgLeft, imgTop, 14, 14);                       
                    
                    e.DrawDefault = false;
                }
                else
                {
                    if (e.Item.Text == "velbeLio Fireflies")
                    {
                        e.Graphics.DrawImage(effectImages[1]["light"], imgLeft, imgTop, 14, 14);
                        imgLeft += 18;

                        e.Graphics.DrawImage(effectImages[0]["fan"], imgLeft, imgTop, 14, 14);
                        imgLeft += 18;

                        e.Graphics.DrawImage(effectImages[0]["rumble"], imgLeft, imgTop, 14, 14);

                        e.DrawDefault = false;
                    }
                    else
                    {
                        e.Graphics.DrawImage(GetEffectImage(profile, "light"), imgLeft, imgTop, 14, 14);
                        imgLeft += 18;

                        e.Graphics.DrawImage(GetEffectImage(profile, "fan"), imgLeft, imgTop, 14, 14);
                        imgLeft += 18;

                        e.Graphics.DrawImage(GetEffectImage(profile, "rumble"), imgLeft, imgTop, 14, 14);

                        e.DrawDefault = false;
                    }
                }
            }
            else
            {
                e.DrawDefault = true;
            }
        }

        private void gameList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // Headers keep the default look. OwnerDraw is on for the whole list, so this handler
            // is still needed.
            e.DrawDefault = true;
        }

        /// <summary>
        /// Clicking the sorted column again flips the direction, and clicking a new column sorts it
        /// ascending. Only the date column compares DateTime tags. The clearing reload then re-adds
        /// every row in the new order.
        /// </summary>
        private void gameList_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // sorting - setup a column comparer
            columnComparer.UseDateTime = (e.Column == dateColumn.Index);
            if (e.Column != columnComparer.Column)
            {
                columnComparer.Column = e.Column;
                columnComparer.Direction = 1;
            }
            else
            {
                columnComparer.Direction = -columnComparer.Direction;
            }            
        
            LoadGameList(true);
        }

        /// <summary>
        /// Looks for the localized help file beside this assembly and opens a fixed topic in it. If
        /// the file is missing, a message shows the full path that was tried.
        /// </summary>
        private void ShowHelp()
        {
            string helpFile = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(GetType().Assembly.Location),
                    Localization.SoftwareConfigurationpanelLocalization.HelpFileName);

            if (System.IO.File.Exists(helpFile))
            {
                Help.ShowHelp(this, helpFile, "configure-velbelio-software.html");
            }
            else
            {
                MessageBox.Show(string.Format(Localization.SoftwareConfigurationpanelLocalization.HelpFileNotFoundMessage, helpFile));
            }
        }

        private void helpLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowHelp();
        }

        private void SoftwareConfigurationPanel_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        /// <summary>
        /// Updates the profile cell of the first row whose Tag equals the id. A non-null Tag
        /// returns that row to drawing by profile.
        /// </summary>
        private void updateGameListItem(string selectedGameId, 
                                        NativeGameDataProvider.GameProfileInterface profile)
        {
            // find item with required ID
            foreach (ListViewItem item in gameList.Items)
            {
                if (selectedGameId.Equals(item.Tag))
                {
                    item.SubItems[effectsColumn.Index].Tag = profile;
                    item.SubItems[effectsColumn.Index].Text = profile.Name;
                    break;
                }
            }
        }

        /// <summary>
        /// Writes an Int32 count, then each key and value as BinaryWriter length-prefixed strings,
        /// with null values stored as empty. The store is per user and assembly, FileMode.Create
        /// replaces any earlier file, and every exception is swallowed.
        /// </summary>
        private void saveLastProfileList()
        {
            try
            {
                IsolatedStorageFile isoStore =
                    IsolatedStorageFile.GetStore(
                        IsolatedStorageScope.User | IsolatedStorageScope.Assembly,
                        null,
                        null);
                using (IsolatedStorageFileStream stream =
                        new IsolatedStorageFileStream(
                                "LastProfileList.bin",
                                FileMode.Create,
                                isoStore))
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(this.lastProfileList.Count);
                    foreach (KeyValuePair<string, string> entry in this.lastProfileList)
                    {
                        writer.Write(entry.Key);
                        writer.Write(entry.Value ?? string.Empty);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the same layout into a new dictionary and replaces the field only after every
        /// entry has been read. A missing, truncated or unreadable file therefore leaves the
        /// current map unchanged. A duplicate key keeps its last value.
        /// </summary>
        private void loadLastProfileList()
        {
            try
            {
                IsolatedStorageFile isoStore =
                    IsolatedStorageFile.GetStore(
                        IsolatedStorageScope.User | IsolatedStorageScope.Assembly,
                        null,
                        null);
                using (IsolatedStorageFileStream stream =
                        new IsolatedStorageFileStream(
                                "LastProfileList.bin",
                                FileMode.Open,
                                isoStore))
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    Dictionary<string, string> loaded = new Dictionary<string, string>();
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        string key = reader.ReadString();
                        loaded[key] = reader.ReadString();
                    }

                    this.lastProfileList = loaded;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// An empty name or "Disabled" returns disabledProfile, which can be null. Any other name
        /// is matched exactly against the current combo items, and null is returned when nothing
        /// matches. The result therefore depends on which game displayCurrentGame last filled.
        /// </summary>
        private NativeGameDataProvider.GameProfileInterface ProfileByName(string profileName)
        {
            if (string.IsNullOrEmpty(profileName))
            {
                return disabledProfile;
            }

            if (profileName == "Disabled")
            {
                return disabledProfile;
            }

            foreach (NativeGameDataProvider.GameProfileInterface profile in profileCombo.Items)
            {
                if (profileName.Equals(profile.Name))
                {
                    return profile;
                }
            }

            return null;
        }

        /// <summary>
        /// Wired to Click, so it runs for user clicks, which have already toggled Checked. The new
        /// state decides whether to enable the game.
        /// </summary>
        private void enableGameCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UIGameInfo selectedGame = manager.GetGameById(selectedGameId);

            SetFXGenForSelectedGame(enableCheckBox.Checked);
        }

        /// <summary>
        /// Disabling targets the Disabled profile. Enabling targets the remembered profile, or the
        /// first combo item when nothing usable is remembered. Before switching, a current profile
        /// other than "Disabled" is remembered by name. If there is no game or usable target
        /// profile, the remembered entry is dropped instead. The details are then rebuilt for the
        /// game.
        /// </summary>
        private void SetFXGenForSelectedGame(bool enable)
        {
            if (string.IsNullOrEmpty(selectedGameId))
                return;

            UIGameInfo selectedGame = manager.GetGameById(selectedGameId);

            NativeGameDataProvider.GameProfileInterface profile = ProfileByName("Disabled");

            // switch to some profile
            if (enable)
            {
                string selectProfileName = "Disabled";
                // TryGetValue sets the out value to null when the id is missing.
                // ProfileByName(null) then returns disabledProfile, which sends control to the
                // first-item fallback.
                lastProfileList.TryGetValue(selectedGameId, out selectProfileName);
                NativeGameDataProvider.GameProfileInterface fromList = ProfileByName(selectProfileName);

                // if there is no saved last profile and game is old, take 0-index (i.e. user-profile)
                if (fromList == null || disabledProfile == fromList)
                {

                    if (profileCombo.Items.Count > 0)
                    {
                        fromList = (NativeGameDataProvider.GameProfileInterface)profileCombo.Items[0];
                    }
                }

                if (fromList != null)
                {
                    profile = fromList;
                }
            }

            NativeGameDataProvider.GameDataInterface game = selectedGame.GameInterface;

            if (game != null && profile != null && !string.IsNullOrEmpty(profile.Name))
            {
                // Recorded before the switch, so disabling and then enabling again returns to the
                // same profile.
                if (game.SelectedProfile.Name != "Disabled")
                {
                    this.lastProfileList[selectedGameId] = game.SelectedProfile.Name;
                }

                game.SelectedProfile = profile;
                UpdateEffectIcons(game.SelectedProfile);

                updateGameListItem(selectedGameId, game.SelectedProfile);

                // The combo stays usable only while a real profile is active.
                profileCombo.Enabled = (game.SelectedProfile.Name != "Disabled");
            }
            else
            {
                this.lastProfileList.Remove(selectedGameId);
            }

            // Rebuilds the details so the checkboxes, combo and icons match the new profile.
            displayCurrentGame(selectedGame);
        }

        /// <summary>
        /// When the list gains focus with rows but no selection, it selects the focused row, or the
        /// first row if none has focus. That raises SelectedIndexChanged and fills the details.
        /// </summary>
        private void gameList_Enter(object sender, EventArgs e)
        {
            ListView lv = (ListView)sender;

            if (lv.Items.Count != 0 && lv.SelectedItems.Count == 0)
            {
                ListViewItem focusedItem = lv.FocusedItem;
                if (focusedItem == null)
                {
                    focusedItem = lv.Items[0];
                }

                focusedItem.Selected = true;
            }
        }

        private void SoftwareConfigurationPanel_Enter(object sender, EventArgs e)
        {
            // Moving focus into the panel focuses the list, which selects a row through
            // gameList_Enter.
            gameList.Select();
        }

        /// <summary>
        /// The link's Tag holds the update info. With UseUpdater set, it runs the updater
        /// executable in the application's folder with the package URL as an argument. Otherwise it
        /// opens the URL through the shell, but only if it is a well-formed absolute URI.
        /// </summary>
        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            NativeGameDataProvider.GameUpdateInfo info = ((LinkLabel)sender).Tag as NativeGameDataProvider.GameUpdateInfo;
            if (info != null)
            {
                if (info.UseUpdater)
                {
                    startProcess(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\velbeLioUpdater.exe",
                        "/checkedPackages " + info.Url);
                }
                else
                {
                    if (Uri.IsWellFormedUriString(info.Url, UriKind.Absolute))
                    {
                        startProcess(info.Url, "");
                    }
                }
            }
        }

        /// <summary>
        /// Starts the command through the shell, so a URL opens in its registered handler. Any
        /// failure to start is swallowed.
        /// </summary>
        void startProcess(string command, string arguments)
        {
            Process p = new Process();
            p.StartInfo.FileName = command;
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.Arguments = arguments;

            try
            {
                p.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The logic is inverted: checking the mod box passes false and switches the game to the
        /// Disabled profile, and unchecking it re-enables a profile. CheckedChanged also fires when
        /// displayCurrentGame sets Checked in code.
        /// </summary>
        private void enableModCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UIGameInfo selectedGame = manager.GetGameById(selectedGameId);

            SetFXGenForSelectedGame(!((CheckBox)sender).Checked);
        }       
    }
}
