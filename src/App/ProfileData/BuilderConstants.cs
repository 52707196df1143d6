/*
 * Nested enumerations for builder kinds, UI panels, text editor modes, grid delete scopes and
 * builder action errors, which callers reach as BuilderConstants.Name.
 */
using System.Windows.Forms;

namespace App.ProfileData
{
    public class BuilderConstants
    {
        public enum BuilderType
        {
            GridBuilder,
            CodeBuilder,
            FormBuilder,
            None
        }

        /// <summary>
        /// Panel reuses member names from BuilderType but numbers them differently (FormBuilder is
        /// 3 here and 2 there), so map between the two by name and never by cast.
        /// </summary>
        public enum Panel
        {
            Home,
            Profiles,
            Settings,
            FormBuilder,
            About,
            GridBuilder,
            CodeBuilder,
            TextEditor,
            Pages
        }

        public enum SecondsSavedType
        {
            GridBuilder,
            CodeBuilder,
            FormBuilder
        }

        public enum TextEditorType
        {
            CellContent,
            TextBox,
            ReadOnly
        }

        public enum GridDeleteType
        {
            UiOnly,
            UiAndDb
        }

        public enum BuilderActionErrors
        {
            NoColumns,
            NoProfile,
            Both,
            None
        }
    }
}
