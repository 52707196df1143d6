/*
 * Checks what the program does at start and from the main form's header: the encrypted database
 * and its settings row, the embedded UI library, the column list and its menu, and the profile
 * remembered between runs.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using a;
using App.ProfileData;
using MetroFramework.Controls;
using Xunit;

namespace App.Tests
{
    public class StartTests : ProgramTest
    {
        [Fact]
        public void StartMakesTheEncryptedDatabaseAndOffersAProfileWhenThereIsNone()
        {
            // With every profile deleted, the form asks on opening, and answering Yes takes it to
            // the profiles panel instead of home.
            foreach (var p in ProfileDataAccess.Data.GetProfiles()) ProfileDataAccess.Data.DeleteProfile(p.ProfileId);

            var titles = new List<string>();
            MainForm form = Ui.Open(titles, DialogResult.Yes);

            Assert.Equal(new[] { "No profiles found" }, titles);
            Assert.True(Ui.Get<Panel>(form, "profilesPanel").Visible);
            Assert.False(Ui.Get<Panel>(form, "homePanel").Visible);
            form.Close();

            string file = Path.Combine(Program.DataHome, "TimeBender", "storage.tbdb");
            byte[] head = File.ReadAllBytes(file).Take(15).ToArray();
            // A plain SQLite file begins with the text "SQLite format 3", so a different start
            // shows the file is encrypted; the program's own connection still reads the settings
            // row while a wrong password fails.
            Assert.NotEqual("SQLite format 3", Encoding.ASCII.GetString(head));
            using (var c = Utilities.SqLite.GetSqLiteConnection())
            {
                c.Open();
                Assert.Equal(1L, new SQLiteCommand("SELECT COUNT(*) FROM Settings WHERE SettingsID = 1", c).ExecuteScalar());
            }
            Assert.ThrowsAny<Exception>(() =>
            {
                using (var c = new SQLiteConnection("data source=" + file + ";Password=wrong;"))
                {
                    c.Open();
                    new SQLiteCommand("SELECT COUNT(*) FROM Settings", c).ExecuteScalar();
                }
            });

            var metro = typeof(MetroTile).Assembly;
            // An assembly loaded from bytes has an empty Location, which shows MetroFramework came
            // from the exe's resources and not from a file beside it.
            Assert.Equal(string.Empty, metro.Location);
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "MetroFramework.dll")));
        }

        [Fact]
        public void ColumnsTypedOnePerLineBecomeTheListAndTheMenuPastesAndRemovesThem()
        {
            MainForm form = Ui.Open();
            Ui.Click(form, "columnsTile");
            var box = Ui.Get<TextBox>(form, "columnsBox");
            Assert.True(box.Visible);
            Assert.Equal("Manage columns", form.Text);

            // Lines split on both \n and \r\n; the blank line and the second id are dropped,
            // giving three columns.
            box.Text = "id\nname\n\nid\r\nemail";
            Ui.Click(form, "doneColumnsButton");

            Assert.False(box.Visible);
            Assert.Equal(new[] { "id", "name", "email" }, Ui.Get<List<string>>(form, "sourceLines"));
            Assert.Equal(3, Ui.Get<MetroTile>(form, "columnsTile").TileCount);
            Assert.Equal("You're good to go", form.Text);

            var menu = Ui.Get<ContextMenuStrip>(form, "columnsMenu");
            Clipboard.SetText("phone, fax");
            // Pasted text is split on commas and trimmed, and the new names are added after the
            // existing ones.
            Ui.Raise(menu, "OnItemClicked", new ToolStripItemClickedEventArgs(Ui.Get<ToolStripMenuItem>(form, "pasteColumnsMenuItem")));
            Assert.Equal(new[] { "id", "name", "email", "phone", "fax" }, Ui.Get<List<string>>(form, "sourceLines"));
            Assert.Equal(5, Ui.Get<MetroTile>(form, "columnsTile").TileCount);

            Ui.Raise(menu, "OnItemClicked", new ToolStripItemClickedEventArgs(Ui.Get<ToolStripMenuItem>(form, "removeColumnsMenuItem")));
            Assert.Empty(Ui.Get<List<string>>(form, "sourceLines"));
            Assert.Equal(0, Ui.Get<MetroTile>(form, "columnsTile").TileCount);
            // With no columns left the title returns to the welcome text.
            Assert.Equal("Welcome to TimeBender", form.Text);
            form.Close();
        }

        [Fact]
        public void AProfileChosenInTheHeaderIsSelectedAgainAtTheNextStart()
        {
            int id = Ui.SaveProfile(new Models.Profile { Title = "Header " + Guid.NewGuid() }, new Models.PageTemplate[0], new Models.FormField[0], new Models.GridColumnType[0]);
            MainForm form = Ui.Open();
            var selector = Ui.Get<ComboBox>(form, "profileSelector");
            // Focus only takes effect on an active window, so DoEvents after each step lets those
            // messages run before the value changes.
            form.Activate();
            Application.DoEvents();
            selector.Focus();
            Application.DoEvents();
            selector.SelectedValue = id.ToString();
            form.Close();

            // Closing the form leaves the chosen profile stored as the last used one, and the next
            // form opens with it selected and as its ProfileId.
            Assert.Equal(id, Database.Data.GetSettings().LastUsedProfileId);
            MainForm again = Ui.Open();
            Assert.Equal(id.ToString(), Ui.Get<ComboBox>(again, "profileSelector").SelectedValue);
            Assert.Equal(id, again.ProfileId);
            again.Close();
        }
    }
}
