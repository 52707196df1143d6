/*
 * Works the profile editor: a new profile with its page templates, form fields and grid column
 * types is saved and read back through ProfileDataAccess, a second save drops removed rows and
 * renames edited ones, a blank name is refused, and copy and delete carry a profile's child rows
 * with it. Child rows are typed straight into the editor's grids with the first cell left null, so
 * the saves show how such rows are stored.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using a;
using App.ProfileData;
using Xunit;

namespace App.Tests
{
    public class ProfileTests : ProgramTest
    {
        [Fact]
        public void ANewProfileSavedInTheEditorReadsBackAndARemovedRowIsDeletedOnTheNextSave()
        {
            MainForm form = Ui.OpenPanel("profilesTile");
            // The editor opens on the value 0, which the save treats as a new profile.
            Assert.Equal("0", Ui.Get<ComboBox>(form, "profileEditCombo").SelectedValue);
            string title = "Web " + Guid.NewGuid();
            Ui.Get<TextBox>(form, "profileNameBox").Text = title;
            Ui.Get<TextBox>(form, "profileBasePathBox").Text = "/srv/site";
            Ui.Get<TextBox>(form, "profileDescriptionBox").Text = "A web site";
            Ui.Get<TextBox>(form, "profileWrapperBox").Text = "<div>{{form-field}}</div>";
            Ui.Get<TextBox>(form, "profileClearBox").Text = "clear();";
            Ui.Get<TextBox>(form, "profileGridBox").Text = "<tr>{{columns}}<td/>{{/columns}}</tr>";
            Ui.Get<TextBox>(form, "profileCodeBox").Text = "{{table}}";
            var pages = Ui.Get<DataGridView>(form, "profilePageTemplatesGrid");
            pages.Rows.Add(null, "Page A", "<a>{{grid}}</a>");
            pages.Rows.Add(null, "Page B", "<b>{{form}}</b>");
            var fields = Ui.Get<DataGridView>(form, "profileFormFieldsGrid");
            // The cells after the template are prefix, suffix, get template, set template and the
            // default flag, in the order the readback below joins them.
            fields.Rows.Add(null, "Area", "<textarea/>", "", "", "g2", "s2", false);
            fields.Rows.Add(null, "Text", "<input/>", "txt", "Box", "get", "set", true);
            var types = Ui.Get<DataGridView>(form, "profileGridColumnTypesGrid");
            types.Rows.Add(null, "Bold", "<b>{{id}}</b>", false);
            types.Rows.Add(null, "Plain", "{{id}}", true);

            Ui.Click(form, "saveProfileButton");

            int id = ProfileDataAccess.Data.GetProfiles().Single(p => p.Title == title).ProfileId;
            Models.Profile saved = ProfileDataAccess.Data.GetProfile(id);
            Assert.Equal(new[] { "/srv/site", "A web site", "<div>{{form-field}}</div>", "clear();", "<tr>{{columns}}<td/>{{/columns}}</tr>", "{{table}}" },
                new[] { saved.BasePath, saved.Description, saved.WrapperHTML, saved.ClearHTML, saved.GridHTML, saved.CodeTemplate });
            Assert.Equal(new[] { "Page A:<a>{{grid}}</a>", "Page B:<b>{{form}}</b>" },
                ProfileDataAccess.Data.GetPageTemplates(id).Select(t => t.Title + ":" + t.Template));
            Assert.Equal(new[] { "Area:<textarea/>:::g2:s2:False", "Text:<input/>:txt:Box:get:set:True" },
                ProfileDataAccess.Data.GetFormFields(id).Select(f => string.Join(":", f.Title, f.Template, f.Prefix, f.Suffix, f.GetTemplate, f.SetTemplate, f.IsDefaultField)));
            Assert.Equal(new[] { "Bold:<b>{{id}}</b>:False", "Plain:{{id}}:True" },
                ProfileDataAccess.Data.GetGridColumnTypes(id).Select(t => string.Join(":", t.Title, t.Template, t.IsDefaultField)));
            // After the save the editor selects the new profile, so the next save below works on
            // the same ID.
            Assert.Equal(id.ToString(), Ui.Get<ComboBox>(form, "profileEditCombo").SelectedValue);

            // The asserts below find one Page B and one Area, so the second save updates the rows
            // it kept instead of adding them again.
            pages.Rows.RemoveAt(0);
            fields.Rows.RemoveAt(1);
            types.Rows[0].Cells[1].Value = "Strong";
            Ui.Click(form, "saveProfileButton");

            Assert.Equal(new[] { "Page B" }, ProfileDataAccess.Data.GetPageTemplates(id).Select(t => t.Title));
            Assert.Equal(new[] { "Area" }, ProfileDataAccess.Data.GetFormFields(id).Select(f => f.Title));
            // Plain now comes before Strong, where Bold came before Plain, so grid column types
            // read back sorted by title rather than by when they were added.
            Assert.Equal(new[] { "Plain", "Strong" }, ProfileDataAccess.Data.GetGridColumnTypes(id).Select(t => t.Title));
            form.Close();
        }

        [Fact]
        public void AProfileWithABlankNameIsRefusedAndNothingIsSaved()
        {
            MainForm form = Ui.OpenPanel("profilesTile");
            int before = ProfileDataAccess.Data.GetProfiles().Count;
            Ui.Get<TextBox>(form, "profileNameBox").Text = "   ";
            Ui.Get<DataGridView>(form, "profilePageTemplatesGrid").Rows.Add(null, "Page", "<p/>");

            // Answer collects the titles of the message boxes shown while the click runs, here
            // one, answered with OK.
            var titles = Ui.Answer(DialogResult.OK, () => Ui.Click(form, "saveProfileButton"));

            Assert.Equal(new[] { "Oops" }, titles);
            // The template row typed into the grid is not saved either when the name is refused.
            Assert.Equal(before, ProfileDataAccess.Data.GetProfiles().Count);
            form.Close();
        }

        [Fact]
        public void CopyMakesAProfileWithTheSameChildrenAndDeleteRemovesItWithItsChildren()
        {
            string title = "Shop " + Guid.NewGuid();
            int id = Ui.SaveProfile(new Models.Profile { Title = title, BasePath = "/srv/shop" },
                new[] { new Models.PageTemplate { Title = "List", Template = "<ul/>" } },
                new[] { new Models.FormField { Title = "Text", Template = "<input/>", Prefix = "p", Suffix = "s", GetTemplate = "g", SetTemplate = "st", IsDefaultField = true } },
                new[] { new Models.GridColumnType { Title = "Plain", Template = "{{id}}", IsDefaultField = true } });
            MainForm form = Ui.OpenPanel("profilesTile");
            var combo = Ui.Get<ComboBox>(form, "profileEditCombo");
            combo.SelectedValue = id.ToString();
            Assert.Equal(title, Ui.Get<TextBox>(form, "profileNameBox").Text);

            // The copy gets the title with " - Copy" added, the same base path and child rows, and
            // joins the editor's list.
            Ui.Click(form, "profileLink");

            Models.Profile copy = ProfileDataAccess.Data.GetProfiles().Single(p => p.Title == title + " - Copy");
            Assert.Equal("/srv/shop", ProfileDataAccess.Data.GetProfile(copy.ProfileId).BasePath);
            Assert.Equal(new[] { "List:<ul/>" }, ProfileDataAccess.Data.GetPageTemplates(copy.ProfileId).Select(t => t.Title + ":" + t.Template));
            Assert.Equal(new[] { "Text:<input/>:p:s:g:st:True" }, ProfileDataAccess.Data.GetFormFields(copy.ProfileId)
                .Select(f => string.Join(":", f.Title, f.Template, f.Prefix, f.Suffix, f.GetTemplate, f.SetTemplate, f.IsDefaultField)));
            Assert.Equal(new[] { "Plain:{{id}}:True" }, ProfileDataAccess.Data.GetGridColumnTypes(copy.ProfileId).Select(t => string.Join(":", t.Title, t.Template, t.IsDefaultField)));
            Assert.Contains(combo.Items.Cast<Models.Profile>(), p => p.ProfileId_s == copy.ProfileId_s);

            combo.SelectedValue = copy.ProfileId_s;
            Ui.Click(form, "deleteProfileLink");

            // GetProfile returns a profile with ID 0 instead of failing once the ID is gone.
            Assert.Equal(0, ProfileDataAccess.Data.GetProfile(copy.ProfileId).ProfileId);
            Assert.Empty(ProfileDataAccess.Data.GetPageTemplates(copy.ProfileId));
            Assert.Empty(ProfileDataAccess.Data.GetFormFields(copy.ProfileId));
            Assert.Empty(ProfileDataAccess.Data.GetGridColumnTypes(copy.ProfileId));
            Assert.DoesNotContain(combo.Items.Cast<Models.Profile>(), p => p.ProfileId_s == copy.ProfileId_s);
            // Deleting the copy leaves the original's page template in place.
            Assert.Single(ProfileDataAccess.Data.GetPageTemplates(id));
            form.Close();
        }
    }
}
