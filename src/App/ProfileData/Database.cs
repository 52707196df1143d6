/*
 * Reads and writes the Settings row with SettingsID 1 in a SQLite database, opening a new
 * connection for each call from Utilities.SqLite.GetSqLiteConnection. SetSecondsSaved reads the
 * current total through GetSecondsSaved, adds an estimate based on the builder type and field
 * count, then writes the total back on a second connection. GetSettings and SetSettings map that
 * row to and from Models.Settings, while SetLastUsedProfileId updates a single column. Storage
 * builds a connection string for a database file in a subfolder of the roaming application data
 * folder.
 */
namespace App.ProfileData
{
    using System;
    using System.Data.SQLite;

    internal class Database
    {
        public class Data
        {
            #region Methods

            /// <summary>
            /// Returns 0 when no Settings row with ID 1 exists; if several rows matched, the last
            /// one read would win.
            /// </summary>
            public static int GetSecondsSaved()
            {
                var secondssaved = 0;
                using ( var connection = new SQLiteConnection( Utilities.SqLite.GetSqLiteConnection() ) )
                {
                    connection.Open();
                    using ( var command = new SQLiteCommand( connection ) )
                    {
                        command.CommandText = "SELECT * FROM Settings WHERE SettingsID = 1";
                        using ( var reader = command.ExecuteReader() )
                        {
                            while ( reader.Read() )
                            {
                                secondssaved = Convert.ToInt32( reader[ "SecondsSaved" ] );
                            }
                        }
                    }

                    connection.Close();
                }
                return secondssaved;
            }

            /// <summary>
            /// Adds (fieldcount - 1) times a per-field number of seconds: 11 for FormBuilder, 8 for
            /// GridBuilder, 12 for CodeBuilder. For example, a stored total of 100 with fieldcount
            /// 5 and GridBuilder gives 100 + 4 * 8 = 132. A type not listed leaves the total
            /// unchanged, but it is still written back.
            /// </summary>
            public static void SetSecondsSaved( int fieldcount, BuilderConstants.SecondsSavedType type )
            {
                var secondssaved = GetSecondsSaved();
                switch ( type )
                {
                    case BuilderConstants.SecondsSavedType.FormBuilder:
                        secondssaved = secondssaved + ( ( fieldcount - 1 ) * 11 );
                        break;
                    case BuilderConstants.SecondsSavedType.GridBuilder:
                        secondssaved = secondssaved + ( ( fieldcount - 1 ) * 8 );
                        break;
                    case BuilderConstants.SecondsSavedType.CodeBuilder:
                        secondssaved = secondssaved + ( ( fieldcount - 1 ) * 12 );
                        break;
                }
                using ( var connection = new SQLiteConnection( Utilities.SqLite.GetSqLiteConnection() ) )
                {
                    connection.Open();
                    using ( var command = new SQLiteCommand( connection ) )
                    {
                        command.CommandText = "UPDATE Settings SET SecondsSaved = :secondssaved WHERE SettingsID = 1";
                        // The name given here must match the :secondssaved placeholder in the
                        // UPDATE text.
                        command.Parameters.Add( "secondssaved", System.Data.DbType.Int32 ).Value = secondssaved;
                        command.ExecuteNonQuery();
                    }
                    connection.Close();
                }
            }

            /// <summary>
            /// Fields keep their defaults, false and 0, when no row with ID 1 exists.
            /// </summary>
            public static Models.Settings GetSettings()
            {
                var profile = new Models.Settings();
                using ( var connection = new SQLiteConnection( Utilities.SqLite.GetSqLiteConnection() ) )
                {
                    connection.Open();
                    using ( var command = new SQLiteCommand( connection ) )
                    {
                        command.CommandText = "SELECT * FROM Settings WHERE SettingsID = 1";
                        using ( var reader = command.ExecuteReader() )
                        {
                            while ( reader.Read() )
                            {
                                // The tray flag is stored as an integer and turned into a bool
                                // through Utilities.Helpers.GetBooleanFromInt.
                                profile.IsTrayWhenMinimized = Utilities.Helpers.GetBooleanFromInt( Convert.ToInt32( reader[ "IsTrayWhenMinimized" ] ) );
                                profile.LastUsedProfileId = Convert.ToInt32( reader[ "LastUsedProfileID" ] );
                            }
                        }
                    }

                    connection.Close();
                }

                return profile;
            }

            /// <summary>
            /// Writes both settings columns in one UPDATE; if no row with ID 1 exists, nothing
            /// changes and no error is raised.
            /// </summary>
            public static void SetSettings( Models.Settings settings )
            {
                using ( var connection = new SQLiteConnection( Utilities.SqLite.GetSqLiteConnection() ) )
                {
                    connection.Open();
                    using ( var command = new SQLiteCommand( connection ) )
                    {
                        command.CommandText = "UPDATE Settings SET IsTrayWhenMinimized = :istraywhenminimized, LastUsedProfileID = :lastusedprofileid WHERE SettingsID = 1";
                        command.Parameters.Add( "istraywhenminimized", System.Data.DbType.Int32 ).Value = settings.IsTrayWhenMinimized;
                        command.Parameters.Add( "lastusedprofileid", System.Data.DbType.Int32 ).Value = settings.LastUsedProfileId;

                        command.ExecuteNonQuery();
                    }
                    connection.Close();
                }
            }

            /// <summary>
            /// Changes only LastUsedProfileID and leaves the stored tray flag alone, whereas
            /// SetSettings overwrites both columns.
            /// </summary>
            public static void SetLastUsedProfileId( int profileid )
            {
                using ( var connection = new SQLiteConnection( Utilities.SqLite.GetSqLiteConnection() ) )
                {
                    connection.Open();
                    using ( var command = new SQLiteCommand( connection ) )
                    {
                        command.CommandText = "UPDATE Settings SET LastUsedProfileID = :lastusedprofileid WHERE SettingsID = 1";
                        command.Parameters.Add( "lastusedprofileid", System.Data.DbType.Int32 ).Value = profileid;
                        command.ExecuteNonQuery();
                    }
                    connection.Close();
                }
            }

            #endregion Methods
        }

        public class Storage
        {
            #region Methods

            /// <summary>
            /// Combines the roaming application data folder with a fixed subfolder and file name;
            /// unlike PathHelpers.Helpers.GetUserDataPath, it does not create the folder.
            /// </summary>
            public static string GetConnectionString()
            {
                var userDataPath = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
                return $"data source={userDataPath}\\TimeBender\\storage.tbdb;Password=DB_PASSWORD_PLACEHOLDER;";
            }

            #endregion Methods
        }
    }
}
