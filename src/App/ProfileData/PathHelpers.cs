/*
 * Returns a per-user data folder under the roaming application data folder, creating it first when
 * it is absent so that callers can write into it.
 */
namespace App.ProfileData
{
    using System;
    using System.IO;

    internal class PathHelpers
    {
        public class Helpers
        {
            #region Methods

            public static string GetUserDataPath()
            {
                var userDataPath = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
                userDataPath = Path.Combine( userDataPath, "TimeBender" );

                // CreateDirectory also succeeds on an existing folder, so this check only skips an
                // unneeded call.
                if ( !Directory.Exists( userDataPath ) )
                {
                    Directory.CreateDirectory( userDataPath );
                }
                return userDataPath;
            }

            #endregion Methods
        }
    }
}
