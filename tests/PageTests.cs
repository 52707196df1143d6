/*
 * Checks the pages list: a page added to a profile with a base path is previewed and built from
 * its page template with the grid builder's output filled in, and page rows missing a title or a
 * template are handled when added. Each test saves a profile, opens the form and then works the
 * pages grid through its cell clicks and buttons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using a;
using App.ProfileData;
using Xunit;

namespace App.Tests
{
    public class PageTests : ProgramTest
    {
        [Fact]
        public void ASavedPagePreviewsAndBuildsToItsFileWithTheBuilderOutputKeptInIt()
        {
            string root = Path.Combine(Program.DataHome, "site-" + Guid.NewGuid());
            int id = Ui.SaveProfile(new Models.Profile { Title = "Pages " + Guid.NewGuid(), BasePath = root, GridHTML = "<ul>{{columns}}<li>{{label}}</li>{{/columns}}</ul>" },
                new[] { new Models.PageTemplate { Title = "Page", Template = "<title>{{page-title}}</title><h1>{{page-label}}</h1><a href=\"{{page-path}}\">{{grid}}|{{form}}|{{code}}</a>" } },
                new Models.FormField[0],
                new[] { new Models.GridColumnType { Title = "Plain", Template = "{{id}}", IsDefaultField = true } });
            MainForm form = Ui.OpenWith(id, "id", "name");
            Ui.AddPage(form, "Users", "All users", "{{root}}/out/users.html", ProfileDataAccess.Data.GetPageTemplates(id)[0].PageTemplateId);
            Assert.True(Ui.Get<Panel>(form, "homePanel").Visible);
            Ui.Click(form, "gridBuilderTile");
            Ui.Get<ComboBox>(form, "gridBuilderCombo").SelectedValue = "1";
            Ui.Click(form, "saveGridButton");

            Ui.Click(form, "pagesTile");
            var grid = Ui.Get<DataGridView>(form, "pageGrid");
            Assert.Equal(new object[] { 1, "Users", "All users", "{{root}}/out/users.html" }, Enumerable.Range(0, 4).Select(c => grid.Rows[0].Cells[c].Value));
            string file = Path.Combine(root, "out", "users.html");
            // {{root}} in the path becomes the profile's base path, {{grid}} takes the grid
            // builder output saved just before, and {{form}} and {{code}} stay as written because
            // those builders were not run for this page.
            string expected = "<title>Users</title><h1>All users</h1><a href=\"" + root + "/out/users.html\"><ul><li>id</li><li>name</li></ul>|{{form}}|{{code}}</a>";

            // Clicking column 5 previews the page in the extended editor; clicking column 6 builds
            // it to its file.
            Ui.Cell(form, "pageGrid", "OnCellClick", 5, 0);
            Assert.True(Ui.Get<Panel>(form, "extendedEditorPanel").Visible);
            Assert.Equal(expected, Ui.Get<TextBox>(form, "extendedEditorBox").Text);
            Ui.Click(form, "closeEditorButton");

            Ui.Cell(form, "pageGrid", "OnCellClick", 6, 0);
            Assert.Equal(expected, File.ReadAllText(file));

            File.WriteAllText(file, "old");
            // When the file exists the build asks first: answering No leaves the old text in
            // place, answering Yes writes the page again.
            Assert.Equal(new[] { "Page already exists" }, Ui.Answer(DialogResult.No, () => Ui.Cell(form, "pageGrid", "OnCellClick", 6, 0)));
            Assert.Equal("old", File.ReadAllText(file));
            Ui.Answer(DialogResult.Yes, () => Ui.Cell(form, "pageGrid", "OnCellClick", 6, 0));
            Assert.Equal(expected, File.ReadAllText(file));

            Ui.Click(form, "closePagesLink");
            Assert.True(Ui.Get<Panel>(form, "homePanel").Visible);
            form.Close();
        }

        [Fact]
        public void APageRowWithoutATitleIsRefusedAndOneWithoutATemplateIsSavedWithNone()
        {
            int id = Ui.SaveProfile(new Models.Profile { Title = "Untitled " + Guid.NewGuid() },
                new[] { new Models.PageTemplate { Title = "Page", Template = "{{grid}}" } }, new Models.FormField[0], new Models.GridColumnType[0]);
            MainForm form = Ui.OpenWith(id, "id");
            Ui.Click(form, "pagesTile");
            // Only the label and path are given: the first two cells are null and no template is
            // chosen.
            Ui.Get<DataGridView>(form, "pageGrid").Rows.Add(null, null, "Label", "{{root}}/x.html");

            Assert.Equal(new[] { "Oops" }, Ui.Answer(DialogResult.OK, () => Ui.Click(form, "addPageButton")));
            Assert.Empty(Ui.Get<List<Models.Page>>(form, "pages"));
            Assert.True(Ui.Get<Panel>(form, "pagesPanel").Visible);

            Ui.Get<DataGridView>(form, "pageGrid").Rows[0].Cells["tbTitle"].Value = "Users";
            Ui.Click(form, "addPageButton");
            // A row without a chosen template is saved with PageTemplateId 0, and the form goes
            // back to the home panel.
            Assert.Equal(0, Ui.Get<List<Models.Page>>(form, "pages").Single().PageTemplateId);
            Assert.True(Ui.Get<Panel>(form, "homePanel").Visible);
            form.Close();
        }
    }
}
