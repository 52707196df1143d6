/*
 * Plain data classes with settable properties and no behavior, carrying pages, settings, profiles
 * with their templates, and per-column options between other code. Database.GetSettings fills a
 * Models.Settings, and SetSettings reads one back. A Profile groups its page templates, form
 * fields and grid column types in lists.
 */
namespace App.ProfileData
{
    using System;
    using System.Collections.Generic;

    internal class Models
    {
        /// <summary>
        /// Holds a page's identity, location and content, with separate strings for the form, grid
        /// and code results.
        /// </summary>
        public class Page
        {
            public int Id { get; set; }

            public string IdText { get; set; }

            public string Title { get; set; }

            public string Label { get; set; }

            public string Path { get; set; }

            public int PageTemplateId { get; set; }

            public string Content { get; set; }

            public string FormResults { get; set; }

            public string GridResults { get; set; }

            public string CodeResults { get; set; }
        }

        /// <summary>
        /// Mirrors the two columns Database reads from the Settings row; IsTrayWhenMinimized is
        /// stored there as an integer.
        /// </summary>
        public class Settings
        {
            public int LastUsedProfileId { get; set; }

            public bool IsTrayWhenMinimized { get; set; }
        }

        public class Profile
        {
            /// <summary>
            /// A decimal, the same type Defaults.GetDefaultVersion returns.
            /// </summary>
            public decimal Version { get; set; }

            /// <summary>
            /// Each model pairs an integer ID with a string property of similar name; nothing here
            /// keeps the two in step.
            /// </summary>
            public int ProfileId { get; set; }

            public string ProfileId_s { get; set; }

            public string Title { get; set; }

            public string Description { get; set; }

            public string WrapperHTML { get; set; }

            public string ClearHTML { get; set; }

            public string GridHTML { get; set; }

            public string CodeTemplate { get; set; }

            public string BasePath { get; set; }

            /// <summary>
            /// These three lists are public fields, not properties, and are created empty with each
            /// Profile, so they start out non-null.
            /// </summary>
            public List<PageTemplate> pageTemplates = new List<PageTemplate>();

            public List<FormField> formFields = new List<FormField>();

            public List<GridColumnType> gridColumnTypes = new List<GridColumnType>();
        }

        /// <summary>
        /// Child records carry a ProfileId to tie them to a profile; IsDefaultField is a plain flag
        /// with no logic attached here.
        /// </summary>
        public class FormField
        {
            public int FormFieldId { get; set; }

            public string FormFieldId_s { get; set; }

            public int ProfileId { get; set; }

            public string Title { get; set; }

            public string Template { get; set; }

            public string Prefix { get; set; }

            public string Suffix { get; set; }

            public string GetTemplate { get; set; }

            public string SetTemplate { get; set; }

            public bool IsDefaultField { get; set; }
        }

        public class GridColumnType
        {
            public int GridColumnTypeId { get; set; }

            public string GridColumnTypeId_s { get; set; }

            public int ProfileId { get; set; }

            public string Title { get; set; }

            public string Template { get; set; }

            public bool IsDefaultField { get; set; }
        }

        public class PageTemplate
        {
            public int PageTemplateId { get; set; }

            public string PageTemplateId_s { get; set; }

            public int ProfileId { get; set; }

            public string Title { get; set; }

            public string Template { get; set; }
        }

        /// <summary>
        /// The three column-property classes share Id and Include, and each adds its own options,
        /// pointing at a FormFieldId or GridColumnTypeId by integer.
        /// </summary>
        public class FbColumnProperties
        {
            public string Id { get; set; }

            public string Label { get; set; }

            public int FormFieldId { get; set; }

            public string Attributes { get; set; }

            public bool Clear { get; set; }

            public bool Include { get; set; }
        }

        public class GbColumnProperties
        {
            public string Id { get; set; }

            public string Label { get; set; }

            public int GridColumnTypeId { get; set; }

            public bool Include { get; set; }
        }

        public class CbColumnProperties
        {
            public string Id { get; set; }

            public int FormFieldId { get; set; }

            public bool IsPrimaryKey { get; set; }

            public bool Include { get; set; }
        }
    }
}
