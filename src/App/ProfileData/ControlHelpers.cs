/*
 * Provides static input checks for Windows Forms: whether a MetroTextBox holds non-whitespace
 * text, and whether a DataGridView has any value in its second column.
 */
namespace App.ProfileData
{
    using System;
    using System.Windows.Forms;

    using MetroFramework.Controls;

    internal class ControlHelpers
    {
        public class TextBox
        {
            #region Methods

            public static bool hasValue( MetroTextBox tb )
            {
                var hasValue = false;

                // Text is trimmed first, so a box holding only spaces or tabs counts as having no
                // value.
                if ( !string.IsNullOrEmpty( tb.Text.Trim() ) )
                {
                    hasValue = true;
                }

                return hasValue;
            }

            #endregion Methods
        }

        public class Grid
        {
            #region Methods

            public static bool IsEmpty( DataGridView grid )
            {
                var isEmpty = true;
                // The last row is not checked, and a grid with zero rows returns true.
                for ( var i = 0; i < grid.Rows.Count - 1; i++ )
                {
                    // Only column index 1 is examined; any non-null cell there makes the grid
                    // non-empty.
                    if ( grid.Rows[ i ].Cells[ 1 ].Value != null )
                    {
                        isEmpty = false;
                    }
                }

                return isEmpty;
            }

            #endregion Methods
        }
    }
}
