using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using App.ProfileData;

namespace a
{
    /// <summary>
    /// The program's start: MetroFramework is embedded in the exe, so it is loaded and handed to
    /// the runtime before any form is created, and the database is made ready before the first
    /// window reads from it.
    /// </summary>
    internal static class Start
    {
        [STAThread]
        private static void Main()
        {
            Prepare();
            Run();
        }

        internal static void Prepare()
        {
            AssemblyLoader.LoadEmbeddedAssembly("a.MetroFramework.dll", "MetroFramework.dll");
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => AssemblyLoader.GetLoadedAssembly(e.Name);

            // The connection string does not create the data folder, so it is made first.
            PathHelpers.Helpers.GetUserDataPath();
            ApplySchema();
        }

        /// <summary>
        /// Creates the tables and the settings row where they are missing.
        /// </summary>
        internal static void ApplySchema()
        {
            string schema;
            using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("a.storage.sql")))
            {
                schema = reader.ReadToEnd();
            }

            using (var connection = Utilities.SqLite.GetSqLiteConnection())
            {
                connection.Open();
                using (var command = new SQLiteCommand(schema, connection))
                {
                    command.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        // The form is created in a method of its own, never inlined into Main, so MetroFramework
        // is first asked for after the resolver is in place.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Run()
        {
            Application.Run(new MainForm());
        }
    }
}
