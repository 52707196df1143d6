/*
 * Drives the grid, form and code builders of the main form against one profile whose templates
 * make each placeholder show up in the output, then checks the output box, the stored page and the
 * seconds-saved total. Each test saves a fresh profile under a unique title, opens the form with
 * the columns id, name and email, clicks a builder tile, edits the builder grid's cells by column
 * name and clicks the save or build button. The drag and extended-editor tests reuse the grid
 * builder's grid to check row moves and cell editing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using a;
using App.ProfileData;
using Xunit;

namespace App.Tests
{
    public class BuilderTests : ProgramTest
    {
        /// <summary>
        /// Text is the default form field and Plain the default grid column type, so rows left
        /// untouched take their templates; Area and Bold are used only where a test picks them for
        /// a row.
        /// </summary>
        static int SaveProfile()
        {
            return Ui.SaveProfile(new Models.Profile
            {
                Title = "Builders " + Guid.NewGuid(),
                WrapperHTML = "<div class=\"col-{{width}}\">{{form-field}}</div>\n",
                ClearHTML = "clear();\n",
                GridHTML = "<tr>{{columns}}<th>{{label}}</th>{{/columns}}</tr>\n<tr>{{columns}}<td>{{count}}{{grid-column}}</td>{{/columns}}</tr>",
                CodeTemplate = "{{table}}/{{primary-key}}:{{columns}}[{{count}} {{id}} {{get-template}} {{set-template}}]{{/columns}}"
            },
            new[] { new Models.PageTemplate { Title = "Page", Template = "{{grid}}" } },
            new[]
            {
                new Models.FormField { Title = "Area", Template = "<textarea id=\"{{id}}\"></textarea>", Prefix = "", Suffix = "", GetTemplate = "{{id}}.Value", SetTemplate = "={{id}}" },
                new Models.FormField { Title = "Text", Template = "<input id=\"{{prefix}}{{id}}{{suffix}}\" {{attributes}} title=\"{{label}}\" data-n=\"{{count}}\">", Prefix = "txt", Suffix = "Box", GetTemplate = "{{prefix}}{{id}}{{suffix}}.Text", SetTemplate = "@{{id}}", IsDefaultField = true }
            },
            new[]
            {
                new Models.GridColumnType { Title = "Bold", Template = "<b>{{label}}</b>" },
                new Models.GridColumnType { Title = "Plain", Template = "[{{id}}]", IsDefaultField = true }
            });
        }

        /// <summary>
        /// Fails unless the form's pages list holds exactly one page.
        /// </summary>
        static Models.Page PageOf(object form)
        {
            return Ui.Get<List<Models.Page>>(form, "pages").Single();
        }

        [Fact]
        public void TheGridBuilderRepeatsEachColumnsBlockForTheIncludedRowsAndKeepsTheOutputInThePage()
        {
            int id = SaveProfile();
            MainForm form = Ui.OpenWithPage(id, "id", "name", "email");
            Ui.Click(form, "gridBuilderTile");
            Assert.True(Ui.Get<Panel>(form, "gridBuilderPanel").Visible);

            var grid = Ui.Get<DataGridView>(form, "gridBuilderGrid");
            Assert.Equal(new[] { "id", "name", "email" }, grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells["tbId"].Value));
            grid.Rows[1].Cells["cbInclude"].Value = false;
            grid.Rows[2].Cells["tbLabel"].Value = "E-mail";
            grid.Rows[2].Cells["ddlGridColumn"].Value = ProfileDataAccess.Data.GetGridColumnTypes(id).Single(t => t.Title == "Bold").GridColumnTypeId_s;
            Ui.Get<TabControl>(form, "gridBuilderTabControl").SelectedIndex = 3;
            // The builder keeps its output in the page chosen here, which PageOf then reads back.
            Ui.Get<ComboBox>(form, "gridBuilderCombo").SelectedValue = "1";
            int before = Database.Data.GetSecondsSaved();

            Ui.Click(form, "saveGridButton");

            // Only rows 0 and 2 are included, so each {{columns}} block repeats twice and
            // {{count}} numbers them 1 and 2, not 1 and 3. Row 0 keeps its label id and the
            // default Plain type, giving [id]; row 2 uses Bold on its label, giving <b>E-mail</b>.
            string expected = "<tr><th>id</th><th>E-mail</th></tr>\n<tr><td>1[id]</td><td>2<b>E-mail</b></td></tr>";
            Assert.Equal(expected, Ui.Get<TextBox>(form, "gridOutputBox").Text);
            Assert.Equal(expected, PageOf(form).GridResults);
            // Two blocks, each crediting (3 - 1) * 8 seconds.
            Assert.Equal(before + 32, Database.Data.GetSecondsSaved());

            Ui.Click(form, "aboutTile");
            // The label shows whole minutes, since the integer division drops any leftover
            // seconds.
            Assert.Equal("Time saved so far: " + (before + 32) / 60 + " minutes", Ui.Get<Label>(form, "timeSavedLabel").Text);
            form.Close();
        }

        [Fact]
        public void TheFormBuilderWrapsEachIncludedFieldAndAddsTheClearSnippet()
        {
            int id = SaveProfile();
            MainForm form = Ui.OpenWithPage(id, "id", "name", "email");
            Ui.Click(form, "formBuilderTile");
            Assert.True(Ui.Get<Panel>(form, "formBuilderPanel").Visible);

            var grid = Ui.Get<DataGridView>(form, "formBuilderGrid");
            grid.Rows[0].Cells["tbAttributes"].Value = "required";
            grid.Rows[1].Cells["cbInclude"].Value = false;
            grid.Rows[2].Cells["ddlWidth"].Value = "6";
            grid.Rows[2].Cells["ddlFormField"].Value = ProfileDataAccess.Data.GetFormFields(id).Single(f => f.Title == "Area").FormFieldId_s;
            grid.Rows[2].Cells["cbClear"].Value = true;
            Ui.Get<TabControl>(form, "formBuilderTabControl").SelectedIndex = 4;
            Ui.Get<ComboBox>(form, "formBuilderCombo").SelectedValue = "1";
            int before = Database.Data.GetSecondsSaved();

            Ui.Click(form, "buildFormButton");

            // Row 0 uses the default Text field: prefix txt and suffix Box around the ID give
            // txtidBox, its attributes cell fills {{attributes}}, and the wrapper gets the default
            // width 12. Row 2 uses Area at width 6, and its ticked clear cell appends the
            // ClearHTML after its wrapper.
            string expected = "<div class=\"col-12\"><input id=\"txtidBox\" required title=\"id\" data-n=\"1\"></div>\n"
                + "<div class=\"col-6\"><textarea id=\"email\"></textarea></div>\nclear();\n";
            Assert.Equal(expected, Ui.Get<TextBox>(form, "formOutputBox").Text);
            Assert.Equal(expected, PageOf(form).FormResults);
            Assert.Equal(before + 22, Database.Data.GetSecondsSaved());
            form.Close();
        }

        [Fact]
        public void TheCodeBuilderFillsTableKeyAndTheFieldTemplatesOfTheIncludedRows()
        {
            int id = SaveProfile();
            MainForm form = Ui.OpenWithPage(id, "id", "name", "email");
            Ui.Click(form, "codeBuilderTile");
            Assert.True(Ui.Get<Panel>(form, "codeBuilderPanel").Visible);

            var grid = Ui.Get<DataGridView>(form, "codeBuilderGrid");
            // Row 0 holds a tick; ticking row 2 in the grid clears it.
            grid.Rows[0].Cells["cbIsPrimaryKey"].Value = true;
            // Setting a value in code goes through no edit, so row 0 stays ticked; row 2 is ticked
            // through CurrentCell, the editing value and the dirty-state event, and that path is
            // what unticks the other rows.
            grid.CurrentCell = grid.Rows[2].Cells["cbIsPrimaryKey"];
            ((DataGridViewCheckBoxCell)grid.CurrentCell).EditingCellFormattedValue = true;
            Ui.Raise(grid, "OnCurrentCellDirtyStateChanged", EventArgs.Empty);
            grid.EndEdit();
            Assert.Equal(new object[] { false, false, true }, grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells["cbIsPrimaryKey"].Value));
            grid.Rows[1].Cells["cbInclude"].Value = false;
            Ui.Get<TextBox>(form, "tableNameBox").Text = "users";
            Ui.Get<TabControl>(form, "codeBuilderTabControl").SelectedIndex = 4;
            Ui.Get<ComboBox>(form, "codeBuilderCombo").SelectedValue = "1";
            int before = Database.Data.GetSecondsSaved();

            Ui.Click(form, "saveCodeButton");

            // The key comes from the ticked row 2. Both included rows take the default Text field,
            // so its get template puts txt and Box around the ID and its set template puts @
            // before it; {{count}} again numbers only the included rows.
            string expected = "users/email:[1 id txtidBox.Text @id][2 email txtemailBox.Text @email]";
            Assert.Equal(expected, Ui.Get<TextBox>(form, "codeOutputBox").Text);
            Assert.Equal(expected, PageOf(form).CodeResults);
            Assert.Equal(before + 24, Database.Data.GetSecondsSaved());

            // A row added without an ID can be the primary key; the key is then left empty.
            grid.Rows[grid.Rows.Add()].Cells["cbIsPrimaryKey"].Value = true;
            Ui.Click(form, "saveCodeButton");
            // Only the start is checked: the key part is empty while the rows already in the grid
            // still lead the columns block.
            Assert.StartsWith("users/:[1 id", Ui.Get<TextBox>(form, "codeOutputBox").Text);
            form.Close();
        }

        /// <summary>Presses on one row and drops what is dragged onto another.</summary>
        static void Drag(DataGridView grid, int from, int to)
        {
            // Row rectangles are in the grid's client coordinates; the press uses them as they
            // are, while the drop point is turned into screen coordinates because DragEventArgs
            // carries screen positions.
            Rectangle source = grid.GetRowDisplayRectangle(from, false), target = grid.GetRowDisplayRectangle(to, false);
            Ui.Raise(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, source.X + 40, source.Y + 5, 0));
            Point drop = grid.PointToScreen(new Point(target.X + 40, target.Y + 5));
            Ui.Raise(grid, "OnDragDrop", new DragEventArgs(new DataObject(grid.Rows[from]), 0, drop.X, drop.Y, DragDropEffects.Move, DragDropEffects.Move));
        }

        [Fact]
        public void DroppingARowMovesItAndTheNewRowStaysLast()
        {
            MainForm form = Ui.OpenWithPage(SaveProfile(), "id", "name", "email");
            Ui.Click(form, "gridBuilderTile");
            var grid = Ui.Get<DataGridView>(form, "gridBuilderGrid");

            // Moving row 0 onto row 1 gives name, id, email; the second drag starts on row 3, the
            // new row, and leaves the order as it was.
            Drag(grid, 0, 1);
            Drag(grid, 3, 0);

            Assert.Equal(new[] { "name", "id", "email" }, grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells["tbId"].Value));
            Assert.True(grid.Rows[3].IsNewRow);
            form.Close();
        }

        [Fact]
        public void TheExtendedEditorWritesAnEditedCellBack()
        {
            int id = SaveProfile();
            MainForm form = Ui.OpenWithPage(id, "id");
            Ui.Click(form, "gridBuilderTile");
            string title = form.Text;

            // Column 1 of row 0 is the label cell, which starts out holding the ID.
            Ui.Cell(form, "gridBuilderGrid", "OnCellDoubleClick", 1, 0);
            Assert.True(Ui.Get<Panel>(form, "extendedEditorPanel").Visible);
            var box = Ui.Get<TextBox>(form, "extendedEditorBox");
            Assert.Equal("id", box.Text);
            box.Text = "Identifier";
            Ui.Click(form, "closeEditorButton");

            Assert.Equal("Identifier", Ui.Get<DataGridView>(form, "gridBuilderGrid").Rows[0].Cells["tbLabel"].Value);
            Assert.False(Ui.Get<Panel>(form, "extendedEditorPanel").Visible);
            // Closing the editor puts back the window title shown before it opened.
            Assert.Equal(title, form.Text);
            form.Close();
        }
    }
}
