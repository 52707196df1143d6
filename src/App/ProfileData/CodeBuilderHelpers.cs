/*
 * Converts newline separated text into CodeBuilder column property objects, one for each distinct
 * line and each marked as included.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SQLite;
using static App.ProfileData.Models;

namespace App.ProfileData {
    class CodeBuilderHelpers {
        public class Data
        {
        }

        public class Helpers
        {
            /// <summary>
            /// Turns newline separated column input into unique column properties, in input order
            /// </summary>
            /// <param name="input"></param>
            /// <returns></returns>
            public static List<CbColumnProperties> GetCbColumns(string input)
            {
                // Only the whole Environment.NewLine sequence splits the text, and
                // RemoveEmptyEntries drops blank lines but keeps lines of spaces as columns; a
                // null input throws here.
                List<String> Columns = new List<String>(input.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
                List<CbColumnProperties> NewColumns = new List<CbColumnProperties>();

                foreach (string c in Columns)
                {
                    // The linear search keeps the first occurrence and compares ordinally, so case
                    // matters: the lines Name, Age, Name yield Name and Age, but Name and name
                    // both survive.
                    int match = NewColumns.FindIndex(item => item.Id == c);
                    if (match.Equals(-1))
                    {
                        CbColumnProperties ncp = new CbColumnProperties();
                        ncp.Id = c;
                        ncp.Include = true;

                        NewColumns.Add(ncp);
                    }
                }
                return NewColumns;
            }
        }
    }
}
