/*
 * Shared helpers: a SQLite connection factory, merging of line separated text into a list of
 * distinct strings, and conversion between bool and the 1/0 integers used for flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.SQLite;

namespace App.ProfileData {
    class Utilities
    {
        public class SqLite
        {
            /// <summary>
            /// Each call returns a new, unopened connection, which the caller opens and disposes.
            /// </summary>
            public static SQLiteConnection GetSqLiteConnection()
            {
                return new SQLiteConnection(Database.Storage.GetConnectionString());
            }
        }

        public class Helpers
        {
            /// <summary>
            /// Builds a master list of unique strings
            /// </summary>
            /// <param name="input"></param>
            /// <param name="ColumnNames"></param>
            /// <returns></returns>
            public static List<String> GetStringListFromText(String input, List<String> ColumnNames)
            {
                // Splitting on \n and \r separately handles both \r\n and lone \n endings, and the
                // empty piece between \r and \n is discarded.
                string[] ColumnsAdd = input.Split(new Char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string c in ColumnsAdd)
                {
                    // The passed list is changed in place and also returned. Entries already
                    // present are skipped, and growth stops at 9999 entries.
                    if (!ColumnNames.Contains(c) && ColumnNames.Count < 9999)
                    {
                        ColumnNames.Add(c);
                    }
                }
                return ColumnNames;
            }

            public static bool GetBooleanFromInt(int value)
            {
                bool returnValue = false;
                // Only 1 maps to true; 0, negative values and 2 all map to false.
                if (value == 1) { returnValue = true; }
                return returnValue;
            }

            public static int GetIntFromBoolean(bool value)
            {
                int returnValue = 0;
                if (value) { returnValue = 1; }
                return returnValue;
            }
        }
    }
}
