/*
 * Runs the main window, where one form holds a home screen and panels for profiles, the grid, form
 * and code builders, pages, settings and about, and ShowPanel switches between them. Column names
 * typed or pasted into columnsBox are normalised by RefreshColumns into sourceLines, and the
 * builders read that list. Profiles come from ProfileDataAccess and are shown in combo boxes with
 * a leading "0" placeholder. ProfileId holds the chosen profile and is stored with the settings
 * through Database. The form builder loads a profile's wrapper and field templates, then
 * BuildFormClick fills their {{...}} placeholders once per grid row to produce the output text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using App.ProfileData;
using static App.ProfileData.Utilities;
using static App.ProfileData.BuilderConstants;
using static App.ProfileData.Models;
using MetroFramework;
using MetroFramework.Controls;
using MetroFramework.Forms;
using Panel = App.ProfileData.BuilderConstants.Panel;
using Database = App.ProfileData.Database;
using GridCellDataAccess = App.ProfileData.GridCellDataAccess;

namespace a
{
    public partial class MainForm : MetroForm
    {
        /// <summary>
        /// Column names, one per entry. The list is replaced, not edited, by RefreshColumns, and
        /// its count decides both the home header text and whether the builders may open.
        /// </summary>
        private List<string> sourceLines = new List<string>();
        /// <summary>
        /// Only the count is read here: while it is zero, opening a builder can raise the "No pages
        /// have been added" question.
        /// </summary>
        private List<Page> pages = new List<Page>();

        /// <summary>
        /// Id of the selected profile, where 0 means the placeholder item, so no profile. It is
        /// read from the settings at startup, changed when the user picks a profile, and passed to
        /// SetHeader and LoadFormBuilder.
        /// </summary>
        public int ProfileId;
        /// <summary>
        /// Form field value written into a new form builder row whose parsed column has FormFieldId
        /// 0.
        /// </summary>
        public int FormFieldDefaultId;
        public int GridColumnDefaultId;
        /// <summary>
        /// Cell picked by the last cell activation, set just before AddExtendedCellEditor runs.
        /// </summary>
        private DataGridViewCell activeCell;
        /// <summary>
        /// Text box picked by the last text box activation, set just before OpenTextBoxEditor runs.
        /// </summary>
        private MetroTextBox activeTextBox;
        private string savedFormTitle = string.Empty;

        private Rectangle dragBounds;
        private int dragRowIndex;
        private int dropRowIndex;
        private DataGridView contextGrid;
        public bool MinimizeToTray;
        private string savedEditorTitle = string.Empty;
        public bool EnableExtendedEditor;
        /// <summary>
        /// Starts at -1, a value that no grid row index takes.
        /// </summary>
        private int contextRowIndex = -1;
        /// <summary>
        /// Cleared the first time the no-pages question is asked, whatever the answer, so the
        /// question appears at most once while the form is open.
        /// </summary>
        public bool WarnIfNoPages = true;

        private IContainer components;
        private MetroPanel homePanel;
        private MetroTile gridBuilderTile;
        private MetroTile formBuilderTile;
        private MetroPanel settingsPanel;
        private MetroTile settingsSaveTile;
        private MetroTile settingsResetTile;
        private PictureBox backButton;
        private MetroTabControl settingsTabControl;
        private MetroTabPage settingsGeneralTab;
        private MetroLabel settingsTrayLabel;
        private MetroCheckBox minimizeToTrayCheckBox;
        private MetroPanel formBuilderPanel;
        private MetroTabControl formBuilderTabControl;
        private MetroTabPage formFieldsTab;
        private MetroLabel formFieldsLabel;
        private DataGridView formBuilderGrid;
        private MetroTabPage formTemplateTab;
        private MetroLabel formTemplateLabel;
        private MetroTextBox formTemplateBox;
        private MetroTabPage formClearTab;
        private MetroTabPage formOutputTab;
        private MetroButton buildFormButton;
        private MetroPanel profilesPanel;
        private MetroTabControl profilesTabControl;
        private MetroTabPage profileGeneralTab;
        private MetroButton saveProfileButton;
        private MetroLabel profileNameLabel;
        private MetroTextBox profileNameBox;
        private MetroLabel profileBasePathLabel;
        private MetroTextBox profileBasePathBox;
        private MetroTabPage profileTemplatesTab;
        private MetroLabel profileDescriptionLabel;
        private MetroTextBox profileDescriptionBox;
        private MetroTabPage profilePageTemplatesTab;
        private DataGridView profilePageTemplatesGrid;
        private MetroLabel profileSelectLabel;
        private MetroComboBox profileEditCombo;
        private LinkLabel profileLink;
        private MetroLabel notificationLabel;
        private MetroLabel headerLabel1;
        private MetroLabel headerLabel2;
        public MetroLabel EditorTitleLabel;
        private MetroComboBox profileSelector;
        private MetroLabel widthHintLabel;
        private MetroLabel formFieldTypesLabel;
        private DataGridView formFieldTypesGrid;
        private MetroLabel outputHintLabel;
        private MetroLabel formOutputLabel;
        private MetroTextBox formOutputBox;
        private MetroPanel aboutPanel;
        private MetroLabel aboutLabel1;
        private MetroLabel timeSavedLabel;
        private MetroLabel aboutLabel3;
        private MetroLabel aboutLabel4;
        private MetroLabel aboutLabel5;
        private MetroLabel aboutLabel6;
        private MetroLabel aboutLabel7;
        private MetroLabel aboutLabel8;
        private LinkLabel aboutLink;
        private NotifyIcon trayIcon;
        private MetroTile columnsTile;
        private MetroButton doneColumnsButton;
        private MetroTile codeBuilderTile;
        private MetroTile profilesTile;
        private MetroContextMenu columnsMenu;
        private ToolStripMenuItem pasteColumnsMenuItem;
        private ToolStripMenuItem removeColumnsMenuItem;
        private MetroPanel gridBuilderPanel;
        private MetroTabControl gridBuilderTabControl;
        private MetroTabPage gridColumnsTab;
        private MetroLabel gridColumnsLabel;
        private DataGridView gridBuilderGrid;
        private MetroTabPage gridOutputTab;
        private MetroLabel gridOutputLabel;
        private MetroTextBox gridOutputBox;
        private MetroTabPage formSettingsTab;
        private MetroLabel formSettingsLabel;
        private DataGridView formSettingsGrid;
        private MetroLabel formPrefixLabel;
        private MetroTextBox formPrefixBox;
        private MetroLabel clearFormatLabel;
        private MetroTextBox clearFormatBox;
        private LinkLabel formSettingsLink;
        private MetroTabPage gridSettingsTab;
        private MetroLabel gridSettingsLabel;
        private MetroTextBox gridSettingsBox;
        private MetroLabel gridSettingsHintLabel;
        private MetroTabPage gridTemplateTab;
        private MetroLabel gridTemplateLabel;
        private MetroTextBox gridTemplateBox;
        private MetroTabPage gridColumnTypesTab;
        private MetroLabel gridColumnTypesLabel;
        private DataGridView gridColumnTypesGrid;
        private MetroTabPage gridRowTemplateTab;
        private MetroLabel gridRowTemplateLabel;
        private MetroTextBox gridRowTemplateBox;
        private MetroPanel codeBuilderPanel;
        private MetroTabControl codeBuilderTabControl;
        private MetroTabPage codeColumnsTab;
        private MetroLabel codeColumnsLabel;
        private DataGridView codeBuilderGrid;
        private MetroTabPage codeTemplateTab;
        private MetroLabel codeTemplateLabel;
        private MetroTextBox codeTemplateBox;
        private MetroTabPage codeFieldsTab;
        private MetroLabel codeHintLabel;
        private MetroLabel codeFieldsLabel;
        private DataGridView formFieldsGrid;
        private MetroTabPage codeOutputTab;
        private MetroLabel codeOutputLabel;
        private MetroTextBox codeOutputBox;
        private MetroTabPage codeTableTab;
        private MetroLabel tableNameLabel;
        private MetroTextBox tableNameBox;
        private MetroPanel extendedEditorPanel;
        private MetroTextBox extendedEditorBox;
        private MetroButton closeEditorButton;
        private PictureBox iconPicture1;
        private PictureBox iconPicture2;
        private PictureBox iconPicture3;
        private PictureBox iconPicture4;
        private PictureBox iconPicture5;
        private PictureBox iconPicture6;
        private PictureBox iconPicture7;
        private PictureBox iconPicture8;
        private PictureBox iconPicture9;
        private PictureBox iconPicture10;
        private PictureBox iconPicture11;
        private MetroTextBox columnsBox;
        private LinkLabel columnsLink;
        private MetroTile pagesTile;
        private MetroTile settingsTile;
        private OpenFileDialog openFileDialog;
        private SaveFileDialog saveFileDialog;
        private LinkLabel noGridColumnsLink;
        private LinkLabel noCodeColumnsLink;
        private LinkLabel noFormFieldsLink;
        private MetroContextMenu trayMenu;
        private ToolStripMenuItem exitMenuItem;
        private MetroLabel settingsLabel1;
        private MetroLabel settingsLabel2;
        private MetroLabel settingsLabel3;
        private MetroLabel gridHintLabel;
        private MetroLabel formHintLabel;
        private LinkLabel importProfilesLink;
        private LinkLabel exportProfilesLink;
        private MetroTabPage settingsPathsTab;
        private MetroLabel settingsLabel4;
        private MetroLabel settingsLabel5;
        private MetroTile aboutTile;
        private MetroLabel outputFolderLabel;
        private MetroTextBox outputFolderBox;
        private PictureBox folderPicture;
        private FolderBrowserDialog folderBrowserDialog;
        private LinkLabel donateLink;
        private MetroPanel pagesPanel;
        private MetroButton saveFormButton;
        private MetroComboBox formBuilderCombo;
        private MetroButton saveGridButton;
        private MetroComboBox gridBuilderCombo;
        private MetroButton saveCodeButton;
        private MetroComboBox codeBuilderCombo;
        private ImageList imageList;
        private MetroButton addPageButton;
        private MetroTabControl pagesTabControl;
        private MetroTabPage pagesTab;
        private MetroLabel pagesHintLabel;
        private DataGridView pageGrid;
        private MetroLabel pageFilesLabel;
        private DataGridView pageFilesGrid;
        private MetroLink pagesLink1;
        private MetroLabel pagesLabel1;
        private MetroLink closePagesLink;
        private MetroLabel pagesLabel2;

        /// <summary>
        /// InitializeComponent must run first, because LoadSettings writes to the tray check box.
        /// ProfileId must be loaded before ShowPanel(Home), because SetHeader selects that profile
        /// in the header combo.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            Application.EnableVisualStyles();
            LoadSettings();
            ShowPanel(Panel.Home);
        }

        #region Events

        private void HideNotification(object sender, System.EventArgs e)
        {
            // The timer that raised Tick is stopped and disposed here, so each notification owns
            // exactly one timer and it fires once. Only the newest notification's timer, or a null
            // sender, hides the label.
            var timer = sender as Timer;
            if (timer != null)
            {
                timer.Stop();
                // After disposal the timer is unreachable except through the Tick handler and the
                // label's Tag, so this is the only cleanup it gets.
                timer.Dispose();
            }
            if (timer == null || notificationLabel.Tag == timer)
            {
                notificationLabel.Visible = false;
            }
        }

        private void BackButtonClick(object sender, System.EventArgs e)
        {
            ShowPanel(Panel.Home);
        }

        /// <summary>
        /// The tray icon is used only when MinimizeToTray is set. Hide removes the window from the
        /// taskbar, so after a minimise the tray icon is the only way back. A maximised state
        /// leaves the icon unchanged.
        /// </summary>
        private void MainFormResize(object sender, System.EventArgs e)
        {
            if (MinimizeToTray)
            {
                if (FormWindowState.Minimized == WindowState)
                {
                    trayIcon.Visible = true;
                    Hide();
                }
                else if (FormWindowState.Normal == WindowState)
                {
                    trayIcon.Visible = false;
                }
            }
            else
            {
                trayIcon.Visible = false;
            }
        }

        /// <summary>
        /// A left click calls Show and then sets the state to Normal, which raises Resize, and that
        /// hides the tray icon again.
        /// </summary>
        private void TrayIconMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                trayMenu.Show(MousePosition);
            }
            else if (e.Button == MouseButtons.Left)
            {
                Show();
                WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// The item is matched by its control name, so renaming the exit item in the designer would
        /// stop this handler from seeing it. Other items are ignored.
        /// </summary>
        private void TrayMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Name == "btnExit")
            {
                Application.Exit();
            }
        }

        #endregion

        #region Functionality

        /// <summary>
        /// Only direct child controls are checked, so panels nested inside another control keep
        /// their visibility. Each case then shows at most one panel and sets the header. A failed
        /// check falls back to the home panel.
        /// </summary>
        private void ShowPanel(Panel panel)
        {
            foreach (Control c in Controls)
            {
                if (c is System.Windows.Forms.Panel)
                {
                    c.Hide();
                }
            }

            switch (panel)
            {
                case Panel.Home:
                    // With no columns yet, the header asks for columns. Otherwise it points the
                    // user to the profile selector and the builders.
                    if (sourceLines.Count.Equals(0))
                    {
                        SetHeader("Welcome to TimeBender", "Let's start by adding some columns", false, true);
                    }
                    else
                    {
                        SetHeader("You're good to go", "Select a profile and choose one of TimeBender's automated builders", false, true);
                    }
                    // The home panel is shown first, so that the Profiles panel that CheckProfiles
                    // may open through a recursive ShowPanel call hides it again.
                    homePanel.Visible = true;
                    CheckProfiles();
                    break;
                case Panel.Profiles:
                    SetHeader("Manage profiles", "Tip: Use profiles for each programming language and/or project", true, false);
                    LoadProfiles(profileEditCombo);
                    LoadProfileDetails();
                    profilesPanel.Visible = true;
                    break;
                case Panel.GridBuilder:
                    // The grid, form and code builders require both a selected profile and at
                    // least one column.
                    if (ValidateBuilderAction(true, true) == BuilderActionErrors.None)
                    {
                        if (pages.Count.Equals(0) && WarnIfNoPages)
                        {
                            //no pages have been added
                            WarnIfNoPages = false;
                            if (ShowMessage("No pages have been added", "Are you sure you want to continue without creating a page first?", true, false) == DialogResult.No)
                            {
                                // The user declined, so the home panel is shown through a nested
                                // call. The break then ends this case without loading the builder.
                                ShowPanel(Panel.Home);
                                break;
                            }
                            
                        }
                        
                        // Loading comes before column setup, and the first tab is then selected,
                        // so the builder always opens on its input grid.
                        LoadGridBuilder();
                        InitGridBuilderColumns();
                        gridBuilderTabControl.SelectedIndex = 0;
                        SetHeader("Let's build a grid shall we?", "The grid builder creates your HTML grids based on your database columns", true, false);
                        gridBuilderPanel.Visible = true;
                    }
                    else
                    {
                        ShowMessage("Oops", "Select a profile and make sure to add at least one column", false, true);
                        homePanel.Visible = true;
                    }
                    break;
                case Panel.FormBuilder:
                    if (ValidateBuilderAction(true, true) == BuilderActionErrors.None)
                    {
                        if (pages.Count.Equals(0) && WarnIfNoPages)
                        {
                            //no pages have been added
                            WarnIfNoPages = false;
                            if (ShowMessage("No pages have been added", "Are you sure you want to continue without creating a page first?", true, false) == DialogResult.No)
                            {
                                ShowPanel(Panel.Home);
                                break;
                            }

                        }

                        // LoadFormBuilder clears the grid's columns, so InitFormBuilderColumns
                        // finds no "tbId" column and rebuilds the full column set for the current
                        // profile.
                        LoadFormBuilder();
                        InitFormBuilderColumns();
                        formBuilderTabControl.SelectedIndex = 0;
                        SetHeader("Advanced forms in a heartbeat", "The form builder creates your forms based on your database columns", true, false);
                        formBuilderPanel.Visible = true;
                    }
                    else
                    {
                        ShowMessage("Oops", "Select a profile and make sure to add at least one column", false, true);
                        homePanel.Visible = true;
                    }
                    break;
                case Panel.CodeBuilder:
                    if (ValidateBuilderAction(true, true) == BuilderActionErrors.None)
                    {
                        if (pages.Count.Equals(0) && WarnIfNoPages)
                        {
                            //no pages have been added
                            WarnIfNoPages = false;
                            if (ShowMessage("No pages have been added", "Are you sure you want to continue without creating a page first?", true, false) == DialogResult.No)
                            {
                                ShowPanel(Panel.Home);
                                break;
                            }

                        }
                        LoadCodeBuilder();
                        InitCodeBuilderColumns();
                        codeBuilderTabControl.SelectedIndex = 0;
                        SetHeader("Let's start coding...uhmm no, we won't", "Let the code builder take care of updating and saving your forms", true, false);
                        codeBuilderPanel.Visible = true;
                    }
                    else
                    {
                        ShowMessage("Oops", "Select a profile and make sure to add at least one column", false, true);
                        homePanel.Visible = true;
                    }
                    break;
                case Panel.Settings:
                    SetHeader("Edit settings", "Update TimeBender's settings below", true, false);
                    settingsPanel.Visible = true;
                    break;
                case Panel.About:
                    SetHeader("About TimeBender", "General information about this software", true, false);
                    timeSavedLabel.Text = string.Format("Time saved so far: {0} minutes", Database.Data.GetSecondsSaved() / 60);
                    aboutPanel.Visible = true;
                    break;
                case Panel.Pages:
                    // Pages only check for a profile, so they can be opened before any columns
                    // exist.
                    if (ValidateBuilderAction(true, false) == BuilderActionErrors.None)
                    {
                        LoadPages();
                        SetHeader("Pages at the speed of light", "TimeBender can bake your builder results straight into pages", true, false);
                        pagesPanel.Visible = true;
                    }
                    else
                    {
                        ShowMessage("Oops", "Select a profile before adding pages", false, true);
                        homePanel.Visible = true;
                    }
                    break;
                // Every panel was already hidden by the loop above, and this case shows none.
                case Panel.TextEditor:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A temporary MetroForm, placed relative to this window's position and owned by it, is
        /// passed to MetroMessageBox as the owner of the box. showOk wins over askYesNo. When both
        /// are false, no box is shown and DialogResult.None is returned. The owner form is disposed
        /// once the box closes.
        /// </summary>
        private DialogResult ShowMessage(string title, string message, bool askYesNo, bool showOk)
        {
            var dialogResult = DialogResult.None;
            var msgForm = new MetroForm { Width = 450, Height = 60, Left = Left + 146, Top = Top + 200 };
            AddOwnedForm(msgForm);
            if (showOk)
            {
                dialogResult = MetroMessageBox.Show(msgForm, message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (askYesNo)
            {
                dialogResult = MetroMessageBox.Show(msgForm, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Information);
            }

            msgForm.Dispose();
            return dialogResult;
        }

        /// <summary>
        /// The donation link is built by joining fixed query parts, whose item text is already URL
        /// encoded, and is opened through Process.Start with the system's default handler. Any
        /// exception is turned into a notification.
        /// </summary>
        private void OpenDonationPage()
        {
            try
            {
                var paypalBaseUrl = "https://www.paypal.com/cgi-bin/webscr";
                var paypalUserName = "donations@donor-account.example";
                var item = "Donate%20to%20save%20even%20more%20time%20in%20the%20future";
                var countryCode = "US";
                var currency = "USD";

                var paypalUrl = paypalBaseUrl;
                paypalUrl += "?cmd=_donations&business=" + paypalUserName + "&lc=" + countryCode +
                             "&item_name=" + item + "&currency_code=" + currency + "&bn=PP%2dDonationsBF";

                Process.Start(paypalUrl);
            }
            catch
            {
                ShowNotification("Sorry, could not find your default browser");
            }
        }

        /// <summary>
        /// ResetText restores the form's default caption before the new title is set. The profile
        /// selector is reloaded only when it is shown.
        /// </summary>
        private void SetHeader(string title, string subtitle, bool showBack, bool showProfiles)
        {
            ResetText();
            Text = title;
            EditorTitleLabel.Text = subtitle;
            backButton.Visible = showBack;
            profileSelector.Visible = showProfiles;
            if (showProfiles)
            {
                LoadProfiles(profileSelector);
                // The selector's value member is the string ProfileId_s, so the id is matched as
                // text. ProfileId 0 selects the "Select..." item.
                profileSelector.SelectedValue = ProfileId.ToString();
            }
        }

        private void ShowNotification(string message)
        {
            notificationLabel.Text = message;
            notificationLabel.Visible = true;
            // A new 4000 ms timer is created per call; the label keeps the newest one, and only
            // that one hides it.
            var tmr = new Timer { Interval = 4000, Enabled = true };
            notificationLabel.Tag = tmr;
            tmr.Tick += HideNotification;
        }

        /// <summary>
        /// Changes made while the combo has no focus, such as rebinding in LoadProfiles or
        /// selection in SetHeader, are ignored, so only a user's pick changes ProfileId.
        /// </summary>
        private void ProfileSelectorChanged(object sender, EventArgs e)
        {
            var cb = (ComboBox)sender;
            if (!cb.Focused) return;
            ProfileId = Convert.ToInt32(profileSelector.SelectedValue);
            // The choice is stored right away, not only when the settings are saved.
            Database.Data.SetLastUsedProfileId(ProfileId);
        }

        /// <summary>
        /// The columns are read only when Done is clicked, which calls RefreshColumns.
        /// </summary>
        private void ColumnsTileClick(object sender, EventArgs e)
        {
            columnsBox.Visible = true;
            doneColumnsButton.Visible = true;
            SetHeader("Manage columns", "Paste your columns below to get started (one per line)", false, true);
            columnsBox.Focus();
        }

        /// <summary>
        /// Menu items are told apart by their control names.
        /// </summary>
        private void ColumnsMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            switch (e.ClickedItem.Name)
            {
                case "btnPasteColumns":
                    string tbColumns = Clipboard.GetText(TextDataFormat.Text);
                    if (string.IsNullOrEmpty(tbColumns) == false)
                    {
                        var sb = new StringBuilder();
                        // Clipboard text is split on commas only, so each comma-separated name
                        // lands trimmed on its own line and RefreshColumns adds it to the list.
                        string[] columns = tbColumns.Split(',');
                        foreach (string s in columns)
                        {
                            // For a clipboard text of "Id, Name", the builder holds
                            // "Id\n\rName\n\r", and a leading "\n\r" is added when it is appended
                            // to the box.
                            sb.AppendFormat("{0}\n\r", s.Trim());
                        }
                        columnsBox.AppendText(string.Format("\n\r{0}", sb.ToString()));
                        RefreshColumns();
                    }
                    else
                    {
                        ShowNotification("No columns found in clipboard, try copying them again");
                    }
                    break;
                case "btnRemoveColumns":
                    // Both the box and the list are emptied, so RefreshColumns rebuilds from empty
                    // text and the tile count drops to 0.
                    columnsBox.Clear();
                    sourceLines.Clear();
                    RefreshColumns();
                    ShowNotification("All columns have been removed");
                    break;
            }
        }

        /// <summary>
        /// Hides the editor and turns whatever text the box now holds into the column list.
        /// </summary>
        private void DoneColumnsClick(object sender, EventArgs e)
        {
            columnsBox.Visible = false;
            doneColumnsButton.Visible = false;
            RefreshColumns();
        }

        private void FormBuilderTileClick(object sender, EventArgs e)
        {
            ShowPanel(Panel.FormBuilder);
        }

        private void SettingsTileClick(object sender, EventArgs e)
        {
            ShowPanel(Panel.Settings);
        }

        private void ProfilesTileClick(object sender, EventArgs e)
        {
            ShowPanel(Panel.Profiles);
        }

        private void AboutTileClick(object sender, EventArgs e)
        {
            ShowPanel(Panel.About);
        }

        private void PagesTileClick(object sender, EventArgs e)
        {
            ShowPanel(Panel.Pages);
        }

        #endregion

        /// <summary>
        /// The box text is the source of the column list. The list is rebuilt from it by
        /// Helpers.GetStringListFromText, and the box is then rewritten with one entry per line,
        /// joined with Environment.NewLine. The tile count and the home header follow the new
        /// count.
        /// </summary>
        private void RefreshColumns()
        {
            sourceLines.Clear();
            sourceLines = Helpers.GetStringListFromText(columnsBox.Text, sourceLines);
            columnsBox.Clear();
            columnsBox.Text = String.Join(Environment.NewLine, sourceLines.ToArray());
            int cnt = sourceLines.Count;
            columnsTile.TileCount = cnt;
            if (cnt.Equals(0))
            {
                SetHeader("Welcome to TimeBender", "Let's start by adding some columns", false, true);
            }
            else
            {
                SetHeader("You're good to go", "Select a profile and choose one of TimeBender's automated builders", false, true);
            }
        }

        /// <summary>
        /// Runs on every return to the home panel. It asks only when no saved profile exists, and a
        /// Yes opens the Profiles panel through ShowPanel.
        /// </summary>
        private void CheckProfiles()
        {
            //display notice if no profiles were loaded
            if (LoadProfiles(profileSelector) == false)
            {
                DialogResult action = ShowMessage("No profiles found", "Would you like to create a profile now?", true, false);
                if (action == DialogResult.Yes)
                {
                    ShowPanel(Panel.Profiles);
                }
            }
        }

        /// <summary>
        /// A check that is not requested counts as passed. The results are: both pass gives None,
        /// only the profile fails gives NoProfile, only the columns fail gives NoColumns, and both
        /// fail gives Both. For example, with checkProfile true, the selector on "0" and three
        /// columns, the result is NoProfile.
        /// </summary>
        private BuilderActionErrors ValidateBuilderAction(bool checkProfile, bool checkColumns)
        {

            //default
            var result = BuilderActionErrors.NoColumns;

            bool validProfile = true;
            bool validDbColumns = true;
            if (checkProfile)
            {
                //validate profile
                if (Convert.ToInt32(profileSelector.SelectedValue).Equals(0))
                {
                    validProfile = false; //fail
                }
            }

            if (checkColumns)
            {
                //validate db columns
                if (sourceLines.Count.Equals(0))
                {
                    validDbColumns = false; //fail
                }
            }


            if (validProfile)
            {
                if (validDbColumns)
                {
                    result = BuilderActionErrors.None;
                }
            }

            if (validProfile == false & validDbColumns == false)
            {
                //both fail
                result = BuilderActionErrors.Both;
            }

            if (validProfile == false & validDbColumns)
            {
                result = BuilderActionErrors.NoProfile;
            }

            if (validProfile & validDbColumns == false)
            {
                result = BuilderActionErrors.NoColumns;
            }

            return result;
        }


        /// <summary>
        /// Reads the stored settings into the tray flag, its check box and the starting profile id.
        /// </summary>
        private void LoadSettings()
        {
            Settings settings = Database.Data.GetSettings();
            MinimizeToTray = settings.IsTrayWhenMinimized;
            minimizeToTrayCheckBox.Checked = MinimizeToTray;
            ProfileId = settings.LastUsedProfileId;
        }

        /// <summary>
        /// The current ProfileId is saved together with the tray flag, so the settings record
        /// always carries the last selected profile.
        /// </summary>
        private void SaveSettingsClick(object sender, EventArgs e)
        {
            MinimizeToTray = minimizeToTrayCheckBox.Checked;
            Database.Data.SetSettings(new Settings { IsTrayWhenMinimized = MinimizeToTray, LastUsedProfileId = ProfileId });
            ShowNotification("Your settings have been saved");
        }

        /// <summary>
        /// The reported count is the one ImportProfiles returns. The combos list the new profiles
        /// the next time LoadProfiles runs.
        /// </summary>
        private void ImportProfilesLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                int count = ProfileImporter.ImportProfiles(openFileDialog.FileName);
                ShowNotification(string.Format("{0} profile(s) have been imported", count));
            }
        }

        /// <summary>
        /// Every saved profile is exported. The ids are collected from GetProfiles and written to
        /// the chosen file.
        /// </summary>
        private void ExportProfilesLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                var profileIds = new List<int>();
                foreach (Profile profile in ProfileDataAccess.Data.GetProfiles())
                {
                    profileIds.Add(profile.ProfileId);
                }
                int count = ProfileExporter.ExportProfiles(profileIds, saveFileDialog.FileName);
                ShowNotification(string.Format("{0} profile(s) have been exported", count));
            }
        }

        private void DonateLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenDonationPage();
        }

        #region Profiles

        /// <summary>
        /// Lists the saved profiles after a first item with id "0": "Select..." in the header,
        /// a new profile in the profile editor. Returns whether any profile exists.
        /// </summary>
        private bool LoadProfiles(ComboBox combo)
        {
            // These are the saved profiles only. The placeholder is added to a separate list, so
            // the return value below ignores it.
            List<Profile> profiles = ProfileDataAccess.Data.GetProfiles();
            var items = new List<Profile>();
            // The placeholder uses the id "0" as a string, matching the string value member bound
            // below.
            items.Add(new Profile { Title = combo == profileEditCombo ? "New profile..." : "Select...", ProfileId_s = "0" });
            items.AddRange(profiles);

            // Reloading keeps the combo's choice, so CheckProfiles does not undo what SetHeader
            // selected.
            object selected = combo.SelectedValue;
            // The display and value members are set before DataSource, so the new binding uses
            // them from the start.
            combo.DisplayMember = "Title";
            combo.ValueMember = "ProfileId_s";
            combo.DataSource = items;
            // On the first load nothing was selected, so the binding's default, the placeholder at
            // index 0, stays selected.
            if (selected != null)
            {
                combo.SelectedValue = selected;
            }
            return profiles.Count > 0;
        }

        private void LoadProfileDetails()
        {
            // "0", the new profile, reads back as an empty profile without children.
            int profileId = Convert.ToInt32(profileEditCombo.SelectedValue);
            Profile profile = ProfileDataAccess.Data.GetProfile(profileId);

            profileNameBox.Text = profile.Title;
            profileBasePathBox.Text = profile.BasePath;
            profileDescriptionBox.Text = profile.Description;
            profileWrapperBox.Text = profile.WrapperHTML;
            profileClearBox.Text = profile.ClearHTML;
            profileGridBox.Text = profile.GridHTML;
            profileCodeBox.Text = profile.CodeTemplate;

            // Each grid is emptied before it is filled, so switching profiles does not pile up
            // rows. The values given to each Rows.Add follow that grid's column order, with the id
            // first.
            profilePageTemplatesGrid.Rows.Clear();
            foreach (PageTemplate template in ProfileDataAccess.Data.GetPageTemplates(profileId))
            {
                profilePageTemplatesGrid.Rows.Add(template.PageTemplateId, template.Title, template.Template);
            }

            profileFormFieldsGrid.Rows.Clear();
            foreach (FormField field in ProfileDataAccess.Data.GetFormFields(profileId))
            {
                profileFormFieldsGrid.Rows.Add(field.FormFieldId, field.Title, field.Template, field.Prefix, field.Suffix, field.GetTemplate, field.SetTemplate, field.IsDefaultField);
            }

            profileGridColumnTypesGrid.Rows.Clear();
            foreach (GridColumnType type in ProfileDataAccess.Data.GetGridColumnTypes(profileId))
            {
                profileGridColumnTypesGrid.Rows.Add(type.GridColumnTypeId, type.Title, type.Template, type.IsDefaultField);
            }
        }

        /// <summary>
        /// Also runs when LoadProfiles rebinds the combo or when SaveProfileClick selects the saved
        /// id, so the editor always shows what was stored.
        /// </summary>
        private void ProfileEditComboChanged(object sender, EventArgs e)
        {
            LoadProfileDetails();
        }

        /// <summary>
        /// A profile needs a name. The combo value gives the id, which is 0 for "New profile...".
        /// SetProfile returns the id that the three child grids are then stored under, so a new
        /// profile's templates and fields attach to its new id.
        /// </summary>
        private void SaveProfileClick(object sender, EventArgs e)
        {
            if (!ControlHelpers.TextBox.hasValue(profileNameBox))
            {
                ShowMessage("Oops", "Please enter a name for this profile", false, true);
                return;
            }

            var profile = new Profile
            {
                ProfileId = Convert.ToInt32(profileEditCombo.SelectedValue),
                Title = profileNameBox.Text,
                BasePath = profileBasePathBox.Text,
                Description = profileDescriptionBox.Text,
                WrapperHTML = profileWrapperBox.Text,
                ClearHTML = profileClearBox.Text,
                GridHTML = profileGridBox.Text,
                CodeTemplate = profileCodeBox.Text
            };
            int profileId = ProfileDataAccess.Data.SetProfile(profile);
            ProfileDataAccess.Data.SetPageTemplatesFromGrid(profilePageTemplatesGrid, profileId);
            ProfileDataAccess.Data.SetFormFieldsFromGrid(profileFormFieldsGrid, profileId);
            ProfileDataAccess.Data.SetGridColumnTypesFromGrid(profileGridColumnTypesGrid, profileId);

            LoadProfiles(profileEditCombo);
            // The saved profile is selected again after the rebind, so the editor stays on it
            // instead of falling back to the placeholder.
            profileEditCombo.SelectedValue = profileId.ToString();
            ShowNotification("Your profile has been saved");
        }

        /// <summary>
        /// Only saved profiles can be copied, because the placeholder's id is 0. The copy shows up
        /// in the rebound combo.
        /// </summary>
        private void CopyProfileLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            int profileId = Convert.ToInt32(profileEditCombo.SelectedValue);
            if (profileId > 0)
            {
                ProfileDataAccess.Data.CopyProfile(profileId);
                LoadProfiles(profileEditCombo);
                ShowNotification("Your profile has been copied");
            }
        }

        /// <summary>
        /// Only saved profiles can be deleted, and they are deleted without a confirmation prompt.
        /// </summary>
        private void DeleteProfileLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            int profileId = Convert.ToInt32(profileEditCombo.SelectedValue);
            if (profileId > 0)
            {
                ProfileDataAccess.Data.DeleteProfile(profileId);
                LoadProfiles(profileEditCombo);
                ShowNotification("Your profile has been deleted");
            }
        }

        #endregion

        #region Form Builder

        /// <summary>
        /// Resets every form builder input and output, then refills the wrapper and clear templates
        /// and the field type grid from the profile held in ProfileId.
        /// </summary>
        private void LoadFormBuilder()
        {
            formBuilderGrid.Rows.Clear();
            // Clearing the columns makes InitFormBuilderColumns rebuild them for this profile.
            formBuilderGrid.Columns.Clear();

            formTemplateBox.Text = string.Empty;
            clearFormatBox.Text = string.Empty;

            formFieldTypesGrid.Rows.Clear();
            formFieldTypesGrid.Columns.Clear();

            formOutputBox.Text = string.Empty;

            Profile pData = ProfileDataAccess.Data.GetProfile(ProfileId);

            formTemplateBox.Text = pData.WrapperHTML;
            clearFormatBox.Text = pData.ClearHTML;

            // The hidden ID column is the key that the template, prefix and suffix lookups compare
            // against.
            formFieldTypesGrid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "ID", Name = "tbId", Visible = false });
            // The field name column is read-only and greyed, so only the template, prefix and
            // suffix can be edited in this grid.
            DataGridViewTextBoxColumn tbFormElement = new DataGridViewTextBoxColumn() { HeaderText = "Form field", Name = "tbFormElement", ReadOnly = true, MinimumWidth = 130 };
            tbFormElement.DefaultCellStyle.ForeColor = Color.FromArgb(153, 153, 153);
            formFieldTypesGrid.Columns.Add(tbFormElement);
            formFieldTypesGrid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Template", Name = "tbTemplate", MinimumWidth = 400 });
            formFieldTypesGrid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Prefix", Name = "tbPrefix", MinimumWidth = 47 });
            formFieldTypesGrid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Suffix", Name = "tbSuffix", MinimumWidth = 47 });

            List<FormField> formFields = ProfileDataAccess.Data.GetFormFields(ProfileId);

            // A profile without form fields hides the grid and shows the link to its settings
            // instead.
            if (formFields.Count > 0)
            {
                foreach (FormField ff in formFields)
                {
                    formFieldTypesGrid.Rows.Add(ff.FormFieldId, ff.Title, ff.Template, ff.Prefix, ff.Suffix);
                }
                formFieldTypesGrid.Visible = true;
                formSettingsLink.Visible = false;
            }
            else
            {
                formFieldTypesGrid.Visible = false;
                formSettingsLink.Visible = true;
            }

            UseOutput(formBuilderCombo, BuilderType.FormBuilder);
        }

        /// <summary>
        /// The grid's columns are added only when they are missing, which is the state
        /// LoadFormBuilder leaves them in. The rows are always rebuilt from the current column
        /// list, so edits made earlier in the grid are replaced.
        /// </summary>
        private void InitFormBuilderColumns()
        {
            List<FbColumnProperties> columns = FormBuilderColumns.Helpers.GetFbColumns(string.Join(Environment.NewLine, sourceLines.ToArray()));

            if (formBuilderGrid.Columns["tbId"] == null)
            {
                formBuilderGrid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "ID *", Name = "tbId" });
                formBuilderGrid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Label", Name = "tbLabel" });

                DataGridViewComboBoxColumn ddlWidth = new DataGridViewComboBoxColumn() { HeaderText = "Width", Name = "ddlWidth" };
                // The width choices are the strings "1" to "12". A combo cell's value must match
                // one of these items, which is why rows are added with the string "12".
                for (int width = 1; width <= 12; width++)
                {
                    ddlWidth.Items.Add(width.ToString());
                }
                formBuilderGrid.Columns.Add(ddlWidth);

                DataGridViewComboBoxColumn ddlFormField = GetFormFieldColumn();
                formBuilderGrid.Columns.Add(ddlFormField);

                formBuilderGrid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Attributes", Name = "tbAttributes" });
                formBuilderGrid.Columns.Add(new DataGridViewCheckBoxColumn() { HeaderText = "Clear after submit?", Name = "cbClear" });
                formBuilderGrid.Columns.Add(new DataGridViewCheckBoxColumn() { HeaderText = "Include in results?", Name = "cbInclude" });
            }

            formBuilderGrid.Rows.Clear();

            for (int i = 0; i < columns.Count; i++)
            {
                // The values follow column order: ID, label, width, form field value as text,
                // attributes, clear and include; a new row spans the full width of 12.
                formBuilderGrid.Rows.Add(columns[i].Id, columns[i].Label, "12", columns[i].FormFieldId.ToString(), columns[i].Attributes, columns[i].Clear, columns[i].Include);

                // Rows[i] is row i because the rows were cleared above and added in order. A
                // column without a form field gets FormFieldDefaultId, written as text to match
                // the combo values.
                if (columns[i].FormFieldId == 0)
                    formBuilderGrid.Rows[i].Cells["ddlFormField"].Value = FormFieldDefaultId.ToString();
            }
        }

        /// <summary>
        /// Reads a column of the form field type row whose hidden id is the given one; empty when
        /// none matches.
        /// </summary>
        private string GetFormFieldValue(string id, DataGridView grid, string column)
        {
            string val = string.Empty;
            // The loop does not stop at a match, so when two rows share an id, the value from the
            // later row is returned.
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (GridCellDataAccess.Data.GetGridCellValue(row.Cells["tbId"]) == id)
                {
                    val = GridCellDataAccess.Data.GetGridCellValue(row.Cells[column]);
                }
            }
            return val;
        }

        private string GetFieldPrefix(string id, DataGridView grid)
        {
            return GetFormFieldValue(id, grid, "tbPrefix");
        }

        private string GetFieldSuffix(string id, DataGridView grid)
        {
            return GetFormFieldValue(id, grid, "tbSuffix");
        }

        private string GetFormFieldTemplate(string id, DataGridView grid)
        {
            return GetFormFieldValue(id, grid, "tbTemplate");
        }

        /// <summary>
        /// Opens the profile editor directly. Only the form builder panel is hidden before the
        /// profiles panel and its data are shown.
        /// </summary>
        private void EditProfilesLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            formBuilderPanel.Visible = false;
            profilesPanel.Visible = true;
            SetHeader("Edit profiles", "Tip: Use profiles for each programming language and/or project", true, false);
            LoadProfiles(profileEditCombo);
            LoadProfileDetails();
        }

        #endregion

        #region Drag and drop
        private void GridMouseMove(object sender, MouseEventArgs e)
        {
            StartRowDrag(sender, e);
        }

        private void GridMouseDown(object sender, MouseEventArgs e)
        {
            RecordDragStart(sender, e);
        }

        private void GridDragOver(object sender, DragEventArgs e)
        {
            AutoScrollOnDrag(sender, e);
        }

        private void GridDragDrop(object sender, DragEventArgs e)
        {
            DropRow(sender, e);
        }
        #endregion

        /// <summary>
        /// Each row starts from a fresh copy of the wrapper template and fills {{id}}, {{label}},
        /// {{count}} and {{width}}. It then fills the row's field type template, found by the
        /// ddlFormField value, and puts it at {{form-field}}. formIndex starts at 1 and grows only
        /// for included rows. For example, with three rows and the middle one excluded, the counts
        /// used are 1 and 2, and 3 is passed to SetSecondsSaved.
        /// </summary>
        private void BuildFormClick(object sender, System.EventArgs e)
        {
            var s = new StringBuilder();
            int formIndex = 1;
            foreach (DataGridViewRow r in formBuilderGrid.Rows)
            {
                string gridTemplate = formTemplateBox.Text;

                //get values
                string cbValue_id = GridCellDataAccess.Data.GetGridCellValue(r.Cells["tbId"]);
                string cbValue_label = GridCellDataAccess.Data.GetGridCellValue(r.Cells["tbLabel"]);
                string cbValue_width = GridCellDataAccess.Data.GetGridCellValue(r.Cells["ddlWidth"]);
                string cbValue_field = GridCellDataAccess.Data.GetGridCellValue(r.Cells["ddlFormField"]);
                string cbValue_attributes = GridCellDataAccess.Data.GetGridCellValue(r.Cells["tbAttributes"]);

                string formTemplate_prefixChar = GetFieldPrefix(cbValue_field, formFieldTypesGrid);
                string formTemplate_suffixChar = GetFieldSuffix(cbValue_field, formFieldTypesGrid);
                //check if we need to clear form values after form is built
                object clearValue = r.Cells["cbClear"].EditedFormattedValue;
                bool formTemplate_clearOnSubmit = false;
                if (clearValue != null && clearValue.Equals(true))
                {
                    //user wants to clear previously submitted values
                    formTemplate_clearOnSubmit = true;
                }

                //include it?
                bool includeRow = true;
                //skip the row if the user has unchecked the include checkbox
                object includeValue = r.Cells["cbInclude"].EditedFormattedValue;
                // Only an explicit false excludes a row. A null value, such as that of a new row,
                // keeps it included.
                if (includeValue != null && includeValue.Equals(false))
                {
                    includeRow = false;
                }

                if (includeRow)
                {
                    if (gridTemplate.Contains("{{id}}")) { gridTemplate = gridTemplate.Replace("{{id}}", cbValue_id); }
                    if (gridTemplate.Contains("{{label}}")) gridTemplate = gridTemplate.Replace("{{label}}", cbValue_label);
                    if (gridTemplate.Contains("{{count}}")) gridTemplate = gridTemplate.Replace("{{count}}", formIndex.ToString());
                    if (gridTemplate.Contains("{{width}}")) { gridTemplate = gridTemplate.Replace("{{width}}", cbValue_width); }

                    // The template is empty when no field type row has this id, so the row's field
                    // comes out empty.
                    string formField = GetFormFieldTemplate(cbValue_field, formFieldTypesGrid);

                    if (formField.Contains("{{id}}")) { formField = formField.Replace("{{id}}", cbValue_id); }
                    if (formField.Contains("{{label}}")) formField = formField.Replace("{{label}}", cbValue_label);
                    if (formField.Contains("{{attributes}}")) formField = formField.Replace("{{attributes}}", cbValue_attributes);
                    if (formField.Contains("{{prefix}}")) formField = formField.Replace("{{prefix}}", formTemplate_prefixChar);
                    if (formField.Contains("{{suffix}}")) formField = formField.Replace("{{suffix}}", formTemplate_suffixChar);
                    if (formField.Contains("{{count}}")) formField = formField.Replace("{{count}}", formIndex.ToString());

                    // A wrapper without {{form-field}} adds nothing for the row. The clear snippet
                    // and the count still apply to it.
                    if (gridTemplate.Contains("{{form-field}}"))
                    {
                        gridTemplate = gridTemplate.Replace("{{form-field}}", formField);
                        s.Append(gridTemplate);
                    }

                    //add the template that clears form values
                    if (formTemplate_clearOnSubmit)
                    {
                        s.Append(clearFormatBox.Text);
                    }
                    formIndex++;
                }
            }

            // The number passed is one more than the count of included rows.
            Database.Data.SetSecondsSaved(formIndex, SecondsSavedType.FormBuilder);

            formOutputBox.Clear();
            var tpl = s.ToString();
            formOutputBox.Text = tpl;
            //persist the builder result
            UseOutput(formBuilderCombo, BuilderType.FormBuilder, tpl);
        }

        private void CopyFormOutputLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CopyToClipboard(formOutputBox);
        }

        private void BackToFieldsLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            formBuilderTabControl.SelectedIndex = 0;
        }

        #region Form builder events
        /// <summary>
        /// Header row events, which have RowIndex -1, are ignored.
        /// </summary>
        private void GridCellActivated(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex != -1)
            {
                // define current cell
                activeCell = ((DataGridView) sender).Rows[e.RowIndex].Cells[e.ColumnIndex];
                AddExtendedCellEditor();
            }
        }

        /// <summary>
        /// Same as GridCellActivated, but wired to the form builder grid.
        /// </summary>
        private void FormGridCellActivated(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex != -1)
            {
                // define current cell
                activeCell = ((DataGridView) sender).Rows[e.RowIndex].Cells[e.ColumnIndex];
                AddExtendedCellEditor();
            }
        }

        /// <summary>
        /// Each text box handler sets activeTextBox before opening the editor, so the editor works
        /// on the box that was activated.
        /// </summary>
        private void FormTemplateBoxActivated(object sender, EventArgs e)
        {
            activeTextBox = formTemplateBox;
            OpenTextBoxEditor();
        }

        private void ClearFormatBoxActivated(object sender, EventArgs e)
        {
            activeTextBox = clearFormatBox;
            OpenTextBoxEditor();
        }

        private void FormOutputBoxActivated(object sender, EventArgs e)
        {
            activeTextBox = formOutputBox;
            OpenTextBoxEditor();
        }

        /// <summary>
        /// Every mouse click on a grid goes to ShowRowContextMenu, which receives the grid and the
        /// click details.
        /// </summary>
        private void GridMouseClick(object sender, MouseEventArgs e)
        {
            ShowRowContextMenu(sender, e);
        }

        private void ProfilesLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowPanel(Panel.Profiles);
        }

        private void GridCellEnter(object sender, DataGridViewCellEventArgs e)
        {
            ToggleEditors(sender, e);
        }

        /// <summary>
        /// Index 2 is the "ddlWidth" column in the order InitFormBuilderColumns adds them, so
        /// reordering those columns would show the hint on the wrong one.
        /// </summary>
        private void FormGridCellEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 2)
            {
                widthHintLabel.Visible = true;
            } else
            {
                widthHintLabel.Visible = false;
            }
            ToggleEditors(sender, e);
        }

        /// <summary>
        /// New rows the user adds start with the form field value "0" and are included. They do not
        /// get the FormFieldDefaultId substitution that parsed rows receive.
        /// </summary>
        private void FormGridDefaultValuesNeeded(object sender, DataGridViewRowEventArgs e)
        {
            e.Row.Cells["ddlFormField"].Value = "0";
            e.Row.Cells["cbInclude"].Value = true;
        }


        /// <summary>
        /// The output hint is visible only while the output box has focus.
        /// </summary>
        private void OutputBoxEnter(object sender, EventArgs e)
        {
            outputHintLabel.Visible = true;
        }

        private void OutputBoxLeave(object sender, EventArgs e)
        {
            outputHintLabel.Visible = false;
        }

        #endregion
    }
}
