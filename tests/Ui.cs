using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using a;
using App.ProfileData;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>
    /// Starts the program once per run, as its Main does, on a data folder of its own.
    /// </summary>
    public class Program
    {
        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));

        static Program()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DataHome);
            Start.Prepare();
        }

        public static void Started() { }
    }

    /// <summary>
    /// Each test class starts the program in its constructor, before a test method that names
    /// the window's types is compiled; test classes declare no member of those types, since
    /// finding the tests would load MetroFramework before the program has started.
    /// </summary>
    public abstract class ProgramTest
    {
        protected ProgramTest()
        {
            Program.Started();
        }
    }

    /// <summary>
    /// Drives the main window through its controls and the events its view wires.
    /// </summary>
    internal static class Ui
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Opens the main window; message boxes that it raises while starting are answered.
        /// </summary>
        public static MainForm Open(List<string> titles = null, DialogResult answer = DialogResult.No)
        {
            Program.Started();
            MainForm form = null;
            Answer(answer, titles ?? new List<string>(), () => { form = new MainForm(); form.Show(); });
            Application.DoEvents();
            return form;
        }

        public static MainForm OpenPanel(string tile)
        {
            MainForm form = Open();
            Click(form, tile);
            return form;
        }

        public static T Get<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, Any) == null)
            {
                type = type.BaseType;
            }
            return (T)type.GetField(name, Any).GetValue(owner);
        }

        /// <summary>Starts the program on a chosen profile and enters the columns.</summary>
        public static MainForm OpenWith(int profileId, params string[] columns)
        {
            Database.Data.SetLastUsedProfileId(profileId);
            MainForm form = Open();
            Click(form, "columnsTile");
            Get<TextBox>(form, "columnsBox").Text = string.Join("\n", columns);
            Click(form, "doneColumnsButton");
            return form;
        }

        /// <summary>Starts on a profile with the columns and one page on its first page template.</summary>
        public static MainForm OpenWithPage(int profileId, params string[] columns)
        {
            MainForm form = OpenWith(profileId, columns);
            AddPage(form, "Users", "", "{{root}}/users.html", ProfileDataAccess.Data.GetPageTemplates(profileId)[0].PageTemplateId);
            return form;
        }

        /// <summary>Adds a page in the Pages screen and saves it.</summary>
        public static void AddPage(MainForm form, string title, string label, string path, int templateId)
        {
            Click(form, "pagesTile");
            Get<DataGridView>(form, "pageGrid").Rows.Add(null, title, label, path, templateId.ToString());
            Click(form, "addPageButton");
        }

        /// <summary>Runs an action and, when it opens the file dialog, chooses the given file there.</summary>
        public static void ChooseFile(FileDialog dialog, string path, Action action)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                if (Get<Form>(dialog, "form").Visible)
                {
                    Get<ComboBox>(dialog, "fileNameComboBox").Text = path;
                    Get<Button>(dialog, "openSaveButton").PerformClick();
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
        }

        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(owner, args);
        }

        /// <summary>Raises a control's event through its protected On... method.</summary>
        public static void Raise(object control, string onMethod, EventArgs args)
        {
            Type type = control.GetType();
            MethodInfo method = null;
            while (method == null && type != null)
            {
                method = type.GetMethod(onMethod, Any, null, new[] { args.GetType() }, null);
                type = type.BaseType;
            }
            method.Invoke(control, new object[] { args });
        }

        public static void Click(MainForm form, string name)
        {
            object control = Get<object>(form, name);
            if (control is LinkLabel link)
            {
                Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
            }
            else
            {
                Raise(control, "OnClick", EventArgs.Empty);
            }
            Application.DoEvents();
        }

        public static void Cell(MainForm form, string grid, string onMethod, int column, int row)
        {
            Raise(Get<DataGridView>(form, grid), onMethod, new DataGridViewCellEventArgs(column, row));
        }

        /// <summary>
        /// Runs an action and answers each message box it shows, keeping the boxes' titles.
        /// </summary>
        public static List<string> Answer(DialogResult answer, List<string> titles, Action action)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (open.Modal && open.GetType().Name == "MessageBoxForm")
                    {
                        titles.Add(open.Text);
                        open.DialogResult = answer;
                    }
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return titles;
        }

        public static List<string> Answer(DialogResult answer, Action action)
        {
            return Answer(answer, new List<string>(), action);
        }

        /// <summary>Saves a profile through the data layer, for tests whose job starts with one.</summary>
        public static int SaveProfile(Models.Profile profile, Models.PageTemplate[] pages, Models.FormField[] fields, Models.GridColumnType[] types)
        {
            int id = ProfileDataAccess.Data.SetProfile(profile);
            foreach (var p in pages) p.ProfileId = id;
            foreach (var f in fields) f.ProfileId = id;
            foreach (var t in types) t.ProfileId = id;
            ProfileDataAccess.Data.SetPageTemplatesFromCollection(pages.ToList());
            ProfileDataAccess.Data.SetFormFieldsFromCollection(fields.ToList());
            ProfileDataAccess.Data.SetGridColumnTypesFromCollection(types.ToList());
            return id;
        }
    }
}
