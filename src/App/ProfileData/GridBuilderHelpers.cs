/*
 * Converts newline separated GridBuilder column text into GbColumnProperties, one for each
 * distinct line in first-seen order, each labelled with its own id and included.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static App.ProfileData.Models;

namespace App.ProfileData {
    class GridBuilderHelpers {
        public class Data
        {
        }

        public class Helpers
        {
            /// <summary>
            /// Turns the GridBuilder grid display property input into column properties, in input order
            /// </summary>
            /// <param name="input"></param>
            /// <returns></returns>
            public static List<GbColumnProperties> GetGbColumns(string input)
            {
                // RemoveEmptyEntries discards blank lines, but only the full Environment.NewLine
                // sequence separates entries.
                List<String> Columns = new List<String>(input.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
                List<GbColumnProperties> NewColumns = new List<GbColumnProperties>();

                foreach (string col in Columns)
                {
                    // Matching is exact and case-sensitive, so the input Id, Name, Id gives the
                    // columns Id and Name, while Id and ID both stay.
                    int match = NewColumns.FindIndex(item => item.Id == col);
                    if (match.Equals(-1))
                    {
                        GbColumnProperties ncp = new GbColumnProperties();
                        ncp.Id = col;
                        ncp.Label = col;
                        ncp.Include = true;

                        NewColumns.Add(ncp);
                    }
                }
                return NewColumns;
            }
        }
    }
}
