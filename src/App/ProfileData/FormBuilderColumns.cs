/*
 * Helpers for the FormBuilder grid. One reads a cell as text; the other turns newline separated
 * column names into distinct FbColumnProperties entries in first-seen order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static App.ProfileData.Models;

namespace App.ProfileData {
    class FormBuilderColumns {
        /// <summary>
        /// Obtains cell value as string
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        public static string GetCellText(DataGridViewCell cell)
        {
            string text = string.Empty;
            // A null cell or a null value yields the empty string rather than throwing, so callers
            // can compare the result without checking for null.
            if (cell != null && cell.Value != null)
            {
                text = cell.Value.ToString();
            }
            return text;
        }
        public class Helpers
        {
            /// <summary>
            /// Given a input of newline seperated strings split them into unique FormBuilder column properties
            /// </summary>
            /// <param name="input"></param>
            /// <returns></returns>
            public static List<FbColumnProperties> GetFbColumns(string input)
            {
                // Only the whole Environment.NewLine sequence separates entries; empty lines are
                // dropped, but a line of spaces still becomes a column.
                List<String> Columns = new List<String>(input.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
                List<FbColumnProperties> NewColumns = new List<FbColumnProperties>();

                foreach (string c in Columns)
                {
                    int match = NewColumns.FindIndex(item => item.Id == c);
                    if (match.Equals(-1))
                    {
                        // A new column starts labelled with its own id, with no attributes, not
                        // cleared and included; a repeated id, such as a second Email line, fails
                        // the FindIndex check and is skipped.
                        FbColumnProperties ncp = new FbColumnProperties();
                        ncp.Id = c;
                        ncp.Label = c;
                        ncp.Attributes = string.Empty;
                        ncp.Clear = false;
                        ncp.Include = true;

                        NewColumns.Add(ncp);
                    }
                }
                return NewColumns;
            }
        }
    }
}
