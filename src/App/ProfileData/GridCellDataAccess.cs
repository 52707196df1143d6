/*
 * Reads a DataGridView cell as text for code that pulls values out of grids.
 */
using System.Windows.Forms;

namespace App.ProfileData {
    class GridCellDataAccess
    {
        public class Data
        {
            /// <summary>
            /// Obtains cell value as string
            /// </summary>
            /// <param name="cell"></param>
            /// <returns></returns>
            public static string GetGridCellValue(DataGridViewCell cell)
            {
                string text = string.Empty;
                // Null cells and null values both give the empty string, so callers never receive
                // null.
                if (cell != null && cell.Value != null)
                {
                    text = cell.Value.ToString();
                }
                return text;
            }
        }
    }
}
