/*
 * Covers the settings panel: the minimize-to-tray choice is written to the settings row and read
 * back by a newly opened form, and profiles exported to an XML file return on import as new
 * profiles with their children. Each file dialog is given a path under DataHome through
 * Ui.ChooseFile around the link click that opens it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using a;
using App.ProfileData;
using Xunit;

namespace App.Tests
{
    public class SettingsTests : ProgramTest
    {
        [Fact]
        public void TheTraySettingIsSavedAndLoadedAtTheNextStart()
        {
            MainForm form = Ui.OpenPanel("settingsTile");
            Ui.Get<CheckBox>(form, "minimizeToTrayCheckBox").Checked = true;
            // Saving sets the form's MinimizeToTray at once as well as the stored value.
            Ui.Click(form, "settingsSaveTile");
            Assert.True(form.MinimizeToTray);
            Assert.True(Database.Data.GetSettings().IsTrayWhenMinimized);
            form.Close();

            // A second form reads the stored setting at start, so both the property and the check
            // box show it before the panel is opened.
            MainForm again = Ui.Open();
            Assert.True(again.MinimizeToTray);
            Assert.True(Ui.Get<CheckBox>(again, "minimizeToTrayCheckBox").Checked);
            Ui.Click(again, "settingsTile");
            Ui.Get<CheckBox>(again, "minimizeToTrayCheckBox").Checked = false;
            Ui.Click(again, "settingsSaveTile");
            // Unticking and saving again writes false to the settings row.
            Assert.False(Database.Data.GetSettings().IsTrayWhenMinimized);
            again.Close();
        }

        [Fact]
        public void ExportedProfilesImportAgainWithTheirChildren()
        {
            string title = "Export " + Guid.NewGuid();
            Ui.SaveProfile(new Models.Profile { Title = title, BasePath = "/srv/x", Description = "d", WrapperHTML = "w", ClearHTML = "c", GridHTML = "g", CodeTemplate = "t" },
                new[] { new Models.PageTemplate { Title = "List", Template = "<ul/>" }, new Models.PageTemplate { Title = "Page", Template = "<p/>" } },
                new[] { new Models.FormField { Title = "Area", Template = "<textarea/>", Prefix = "", Suffix = "", GetTemplate = "g2", SetTemplate = "s2" },
                        new Models.FormField { Title = "Text", Template = "<input/>", Prefix = "p", Suffix = "s", GetTemplate = "g", SetTemplate = "st", IsDefaultField = true } },
                new[] { new Models.GridColumnType { Title = "Bold", Template = "<b/>" }, new Models.GridColumnType { Title = "Plain", Template = "{{id}}", IsDefaultField = true } });
            // Every stored profile is exported, so the count taken before the export is what both
            // messages report.
            int count = ProfileDataAccess.Data.GetProfiles().Count;
            string file = Path.Combine(Program.DataHome, "export-" + Guid.NewGuid() + ".xml");
            MainForm form = Ui.OpenPanel("settingsTile");

            Ui.ChooseFile(Ui.Get<FileDialog>(form, "saveFileDialog"), file, () => Ui.Click(form, "exportProfilesLink"));
            Assert.Equal(count + " profile(s) have been exported", Ui.Get<Label>(form, "notificationLabel").Text);
            Ui.ChooseFile(Ui.Get<FileDialog>(form, "openFileDialog"), file, () => Ui.Click(form, "importProfilesLink"));
            Assert.Equal(count + " profile(s) have been imported", Ui.Get<Label>(form, "notificationLabel").Text);

            // Each import is saved as a new profile with " (Imported)" added to its title, so the
            // original stays and the copy is found by that title; all its fields and child rows
            // come across unchanged.
            Models.Profile imported = ProfileDataAccess.Data.GetProfile(ProfileDataAccess.Data.GetProfiles().Single(p => p.Title == title + " (Imported)").ProfileId);
            Assert.Equal(new[] { "/srv/x", "d", "w", "c", "g", "t" }, new[] { imported.BasePath, imported.Description, imported.WrapperHTML, imported.ClearHTML, imported.GridHTML, imported.CodeTemplate });
            Assert.Equal(new[] { "List:<ul/>", "Page:<p/>" }, ProfileDataAccess.Data.GetPageTemplates(imported.ProfileId).Select(t => t.Title + ":" + t.Template));
            Assert.Equal(new[] { "Area:<textarea/>:::g2:s2:False", "Text:<input/>:p:s:g:st:True" }, ProfileDataAccess.Data.GetFormFields(imported.ProfileId)
                .Select(f => string.Join(":", f.Title, f.Template, f.Prefix, f.Suffix, f.GetTemplate, f.SetTemplate, f.IsDefaultField)));
            Assert.Equal(new[] { "Bold:<b/>:False", "Plain:{{id}}:True" }, ProfileDataAccess.Data.GetGridColumnTypes(imported.ProfileId).Select(t => string.Join(":", t.Title, t.Template, t.IsDefaultField)));
            form.Close();
        }

        [Fact]
        public void AFileWithoutAProfilesRootImportsNothing()
        {
            string file = Path.Combine(Program.DataHome, "other-" + Guid.NewGuid() + ".xml");
            // The file is valid XML and holds a profile element, but under a root other than
            // profiles, so import finds no profiles and adds none.
            File.WriteAllText(file, "<other><profile><title>x</title></profile></other>");
            int count = ProfileDataAccess.Data.GetProfiles().Count;
            MainForm form = Ui.OpenPanel("settingsTile");

            Ui.ChooseFile(Ui.Get<FileDialog>(form, "openFileDialog"), file, () => Ui.Click(form, "importProfilesLink"));

            Assert.Equal("0 profile(s) have been imported", Ui.Get<Label>(form, "notificationLabel").Text);
            Assert.Equal(count, ProfileDataAccess.Data.GetProfiles().Count);
            form.Close();
        }
    }
}
