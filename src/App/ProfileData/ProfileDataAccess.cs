/*
 * Stores and loads profiles in a SQLite database, along with the page templates, form fields and
 * grid column types tied to each profile by ProfileID. Each save method picks a statement per
 * item: an id above zero gives an UPDATE by that id, and any other id gives an INSERT carrying the
 * owning profile id. The grid savers read DataGridView rows by cell position. They first delete
 * stored records of the profile whose id matches no row, then update or insert every row.
 * CopyProfile chains these methods: it saves a renamed profile to get a new id, then writes the
 * source profile's child records back with zeroed ids so they insert under the new profile.
 * Connections come from either Database.Storage.GetConnectionString or
 * TimeBender.SqLite.GetSqLiteConnection, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using static App.ProfileData.Models;
using System.Windows.Forms;
using System.Data.Common;
using TimeBender = App.ProfileData.Utilities;

namespace App.ProfileData
{
    /// <summary>
    /// Holds no state of its own and serves only as the container for the nested Data class.
    /// </summary>
    internal class ProfileDataAccess
    {
        /// <summary>
        /// Every member is static and opens and closes its own connection, so calls share nothing
        /// but the database itself; an outer method that calls another, such as CopyProfile or a
        /// grid saver, runs each step on a separate connection.
        /// </summary>
        public class Data
        {
            /// <summary>
            /// Writes each PageTemplate in list order on one connection; an empty list opens and
            /// closes the connection without running a statement.
            /// </summary>
            public static void SetPageTemplatesFromCollection(List<PageTemplate> pageTemplates)
            {
                using (SQLiteConnection conn = new SQLiteConnection(Database.Storage.GetConnectionString()))
                {
                    conn.Open();
                    // One command object serves the whole loop, with only its CommandText switched
                    // for each template.
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        foreach (PageTemplate pageTemplate in pageTemplates)
                        {
                            // The id decides the statement: a template with PageTemplateId 7
                            // updates row 7, while 0 or a negative id inserts a new row under
                            // pageTemplate.ProfileId and leaves the object's own id unchanged.
                            if (pageTemplate.PageTemplateId > 0)
                            {
                                cmd.CommandText = "UPDATE PageTemplates SET Title = :title, Template = :template WHERE PageTemplateID = :pagetemplateid";
                            }
                            else
                            {
                                cmd.CommandText = "INSERT INTO PageTemplates (ProfileID, Title,Template) VALUES (:profileid, :title, :template)";
                            }

                            // All four parameters are added whichever statement was chosen; the
                            // UPDATE text refers to title, template and pagetemplateid, and the
                            // INSERT text to profileid, title and template.
                            cmd.Parameters.Add("title", DbType.String).Value = pageTemplate.Title;
                            cmd.Parameters.Add("template", DbType.String).Value = pageTemplate.Template;
                            cmd.Parameters.Add("pagetemplateid", DbType.Int32).Value = pageTemplate.PageTemplateId;
                            cmd.Parameters.Add("profileid", DbType.Int32).Value = pageTemplate.ProfileId;

                            // Each template runs as its own statement with no surrounding
                            // transaction, so an exception partway through leaves the earlier
                            // templates already written.
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // Disposal at the end of the using block would also close the connection; this
                    // call only closes it a step earlier.
                    conn.Close();
                }
            }

            /// <summary>
            /// Same loop as the page-template saver, applied to GridColumnTypes, with the
            /// IsDefaultField flag written as well.
            /// </summary>
            public static void SetGridColumnTypesFromCollection(List<GridColumnType> gridColumnTypes)
            {
                using (SQLiteConnection conn = new SQLiteConnection(Database.Storage.GetConnectionString()))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        foreach (GridColumnType gridColumnType in gridColumnTypes)
                        {
                            // An id above zero updates that row; zero or below inserts a row owned
                            // by gridColumnType.ProfileId.
                            if (gridColumnType.GridColumnTypeId > 0)
                            {
                                cmd.CommandText = "UPDATE GridColumnTypes SET Title = :title, Template = :template, IsDefaultField = :isdefaultfield WHERE GridColumnTypeID = :gridcolumntypeid";
                            }
                            else
                            {
                                cmd.CommandText = "INSERT INTO GridColumnTypes (ProfileID, Title,Template, IsDefaultField) VALUES (:profileid, :title, :template, :isdefaultfield)";
                            }

                            cmd.Parameters.Add("title", DbType.String).Value = gridColumnType.Title;
                            cmd.Parameters.Add("template", DbType.String).Value = gridColumnType.Template;
                            // The boolean flag goes through TimeBender.Helpers.GetIntFromBoolean
                            // because the column parameter is typed Int32; GetGridColumnTypes
                            // reverses this with GetBooleanFromInt.
                            cmd.Parameters.Add("isdefaultfield", DbType.Int32).Value = TimeBender.Helpers.GetIntFromBoolean(gridColumnType.IsDefaultField);
                            cmd.Parameters.Add("gridcolumntypeid", DbType.Int32).Value = gridColumnType.GridColumnTypeId;
                            cmd.Parameters.Add("profileid", DbType.Int32).Value = gridColumnType.ProfileId;

                            // Runs once per item with no transaction, so items before a failing
                            // one stay saved.
                            cmd.ExecuteNonQuery();
                        }
                    }
                    conn.Close();
                }
            }

            /// <summary>
            /// Makes the stored grid column types of profileId match the grid. Cell 0 holds the id,
            /// cell 1 the title, cell 2 the template and cell 3 the default flag. Records missing
            /// from the grid are deleted first, then each row is updated or inserted.
            /// </summary>
            public static void SetGridColumnTypesFromGrid(DataGridView grid, int profileId)
            {
                //Delete those not packaged                
                List<GridColumnType> gridColumnTypes = GetGridColumnTypes(profileId);

                // For each stored record, every grid row is scanned for a matching id. With stored
                // ids 3, 5 and 8 and grid ids 3, 8 and a blank new row, only 5 finds no match and
                // is deleted.
                foreach (GridColumnType gridColumnType in gridColumnTypes)
                {
                    bool needsToGo = true;
                    // The loop stops one short of Rows.Count, so the last grid row is never read.
                    // When the grid lets users add rows, that last row is its blank new-row entry.
                    for (int i = 0; i < grid.Rows.Count - 1; i++)
                    {
                        // Convert.ToInt32 turns a null cell into 0, so an unsaved row never keeps
                        // a stored record alive. Text that is not a number throws FormatException
                        // and stops the save before anything is written.
                        int gridColumnTypeId = Convert.ToInt32(grid.Rows[i].Cells[0].Value);
                        if (gridColumnType.GridColumnTypeId == gridColumnTypeId)
                        {
                            needsToGo = false;
                        }
                    }

                    // Unlike the page-template and form-field grid savers, this delete pass has no
                    // profileId check and runs for any value passed. Each DeleteGridColumnType
                    // call opens its own connection.
                    if (needsToGo)
                    {
                        DeleteGridColumnType(gridColumnType.GridColumnTypeId);
                    }
                }

                // Writing starts only after every delete has finished, on a fresh connection.
                using (SQLiteConnection conn = new SQLiteConnection(Database.Storage.GetConnectionString()))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        for (int i = 0; i < grid.Rows.Count - 1; i++)
                        {
                            // The same id conversion as in the delete pass, so a blank id cell
                            // becomes 0 and leads to an INSERT.
                            int gridColumnTypeId = Convert.ToInt32(grid.Rows[i].Cells[0].Value);


                            // Rows whose id is above zero are updated in place; all others are
                            // inserted under the profileId argument.
                            if (gridColumnTypeId > 0)
                            {
                                cmd.CommandText = "UPDATE GridColumnTypes SET Title = :title, Template = :template, IsDefaultField = :isdefaultfield WHERE GridColumnTypeID = :gridcolumntypeid";
                            }
                            else
                            {
                                cmd.CommandText = "INSERT INTO GridColumnTypes (ProfileID, Title,Template, IsDefaultField) VALUES (:profileid, :title, :template, :isdefaultfield)";
                            }

                            // A null or empty title cell is saved as "?". A row with title cell
                            // null and template "x" is stored with Title "?" and Template "x".
                            string title = "?";
                            if (grid.Rows[i].Cells[1].Value != null && !string.IsNullOrEmpty(grid.Rows[i].Cells[1].Value.ToString()))
                            {
                                title = grid.Rows[i].Cells[1].Value.ToString();
                            }

                            cmd.Parameters.Add("title", DbType.String).Value = title;
                            // The template cell value is bound as it is, without conversion, so a
                            // null cell reaches the parameter as null.
                            cmd.Parameters.Add("template", DbType.String).Value = grid.Rows[i].Cells[2].Value;
                            // Convert.ToBoolean gives false for a null cell, so an unticked or
                            // untouched default box stores whatever GetIntFromBoolean returns for
                            // false.
                            cmd.Parameters.Add("isdefaultfield", DbType.Int32).Value = TimeBender.Helpers.GetIntFromBoolean(Convert.ToBoolean(grid.Rows[i].Cells[3].Value));
                            cmd.Parameters.Add("gridcolumntypeid", DbType.Int32).Value = gridColumnTypeId;
                            // Ownership always comes from the profileId argument, never from a
                            // grid cell, so every inserted row belongs to that profile.
                            cmd.Parameters.Add("profileid", DbType.Int32).Value = profileId;

                            cmd.ExecuteNonQuery();
                        }
                    }
                    conn.Close();
                }

            }

            /// <summary>
            /// Saves each FormField in list order on one connection, choosing UPDATE or INSERT by
            /// FormFieldId as the other collection savers do.
            /// </summary>
            public static void SetFormFieldsFromCollection(List<FormField> formFields)
            {
                using (SQLiteConnection conn = new SQLiteConnection(Database.Storage.GetConnectionString()))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        foreach (FormField formField in formFields)
                        {
                            // FormFieldId above zero updates that row; zero or below inserts under
                            // formField.ProfileId.
                            if (formField.FormFieldId > 0)
                            {
                                cmd.CommandText = "UPDATE FormFields SET Title = :title, Template = :template, Prefix = :prefix, Suffix = :suffix, GetTemplate = :gettemplate, SetTemplate = :settemplate, IsDefaultField = :isdefaultfield WHERE FormFieldID = :formfieldid";
                            }
                            else
                            {
                                cmd.CommandText = "INSERT INTO FormFields (ProfileID, Title, Template, Prefix, Suffix, GetTemplate, SetTemplate, IsDefaultField) VALUES (:profileid, :title, :template, :prefix, :suffix, :gettemplate, :settemplate, :isdefaultfield)";
                            }

                            // All nine parameters are added each time. The UPDATE uses every one
                            // except profileid, and the INSERT uses every one except formfieldid.
                            cmd.Parameters.Add("title", DbType.String).Value = formField.Title;
                            cmd.Parameters.Add("template", DbType.String).Value = formField.Template;
                            cmd.Parameters.Add("prefix", DbType.String).Value = formField.Prefix;
                            cmd.Parameters.Add("suffix", DbType.String).Value = formField.Suffix;
                            cmd.Parameters.Add("gettemplate", DbType.String).Value = formField.GetTemplate;
                            cmd.Parameters.Add("settemplate", DbType.String).Value = formField.SetTemplate;
                            // The flag is written through GetIntFromBoolean into the Int32
                            // IsDefaultField parameter, mirroring GetBooleanFromInt in
                            // GetFormFields.
                            cmd.Parameters.Add("isdefaultfield", DbType.Int32).Value = TimeBender.Helpers.GetIntFromBoolean(formField.IsDefaultField);
                            cmd.Parameters.Add("formfieldid", DbType.Int32).Value = formField.FormFieldId;
                            cmd.Parameters.Add("profileid", DbType.Int32).Value = formField.ProfileId;

                            // There is no transaction, so fields saved before a failing one remain
                            // in the table.
                            cmd.ExecuteNonQuery();
                        }
                    }
                    conn.Close();
                }
            }

            /// <summary>
            /// Makes the stored page templates of profileId match the grid. Cell 0 holds the id,
            /// cell 1 the title and cell 2 the template; unmatched stored templates are deleted
            /// before rows are written.
            /// </summary>
            public static void SetPageTemplatesFromGrid(DataGridView grid, int profileId)
            {
                // The delete pass runs only for a profile id above zero. With 0 or below the grid
                // rows are still written, and inserted rows get that non-positive ProfileID.
                if (profileId > 0)
                {
                    //Delete those not packaged                
                    List<PageTemplate> pagetemplates = GetPageTemplates(profileId);

                    foreach (PageTemplate pagetemplate in pagetemplates)
                    {
                        bool needsToGo = true;
                        // Stops before the final grid row, the same range the write loop below
                        // uses, so both passes see the same rows.
                        for (int i = 0; i < grid.Rows.Count - 1; i++)
                        {
                            int pageTemplateId = Convert.ToInt32(grid.Rows[i].Cells[0].Value);
                            // A blank id cell converts to 0 and so never matches a stored
                            // template.
                            if (pagetemplate.PageTemplateId == pageTemplateId)
                            {
                                needsToGo = false;
                            }
                        }

                        if (needsToGo)
                        {
                            // Each deletion uses its own connection and completes before the write
                            // phase opens another.
                            DeletePageTemplate(pagetemplate.PageTemplateId);
                        }
                    }
                }

                using (SQLiteConnection conn = new SQLiteConnection(Database.Storage.GetConnectionString()))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        // One statement per grid row, excluding the last, with no transaction
                        // around the loop.
                        for (int i = 0; i < grid.Rows.Count - 1; i++)
                        {
                            // The id in cell 0 decides the statement; a null cell gives 0 and so
                            // an insert.
                            int pageTemplateId = Convert.ToInt32(grid.Rows[i].Cells[0].Value);

                            // Above zero updates the existing template; anything else inserts one
                            // owned by profileId.
                            if (pageTemplateId > 0)
                            {
                                cmd.CommandText = "UPDATE PageTemplates SET Title = :title, Template = :template WHERE PageTemplateID = :pagetemplateid";
                            }
                            else
                            {
                                cmd.CommandText = "INSERT INTO PageTemplates (ProfileID, Title,Template) VALUES (:profileid, :title, :template)";
                            }

                            // A null or empty title cell is replaced with "?" before saving.
                            string title = "?";
                            if (grid.Rows[i].Cells[1].Value != null && !string.IsNullOrEmpty(grid.Rows[i].Cells[1].Value.ToString()))
                            {
                                title = grid.Rows[i].Cells[1].Value.ToString();
                            }

                            cmd.Parameters.Add("title", DbType.String).Value = title;
                            // The template cell value is bound without conversion.
                            cmd.Parameters.Add("template", DbType.String).Value = grid.Rows[i].Cells[2].Value;
                            cmd.Parameters.Add("pagetemplateid", DbType.Int32).Value = pageTemplateId;
                            // Ownership comes from the argument, not from a grid cell.
                            cmd.Parameters.Add("profileid", DbType.Int32).Value = profileId;

                            cmd.ExecuteNonQuery();
                        }
                    }
                    conn.Close();
                }
            }

            /// <summary>
            /// Makes the stored form fields of profileId match the grid. Cells 0 to 7 hold the id,
            /// title, template, prefix, suffix, get template, set template and default flag;
            /// deletes of unmatched fields come first, then each row is updated or inserted.
            /// </summary>
            public static void SetFormFieldsFromGrid(DataGridView grid, int profileId)
            {
                // As in the page-template saver, stored fields are pruned only when profileId is
                // above zero; rows are written either way.
                if (profileId > 0)
                {
                    //Delete those not packaged                
                    List<FormField> formFields = GetFormFields(profileId);

                    foreach (FormField formField in formFields)
                    {
                        bool needsToGo = true;
                        // Scans every grid row except the last for an id equal to the stored
                        // field's id; one match is enough to keep it.
                        for (int i = 0; i < grid.Rows.Count - 1; i++)
                        {
                            int formFieldId = Convert.ToInt32(grid.Rows[i].Cells[0].Value);
                            if (formField.FormFieldId == formFieldId)
                            {
                                needsToGo = false;
                            }
                        }

                        if (needsToGo)
                        {
                            // Removes the stored field through DeleteFormField, which opens its
                            // own connection.
                            DeleteFormField(formField.FormFieldId);
                        }
                    }
                }

                using (SQLiteConnection conn = new SQLiteConnection(Database.Storage.GetConnectionString()))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        for (int i = 0; i < grid.Rows.Count - 1; i++)
                        {
                            // A null id cell converts to 0, which selects the INSERT statement
                            // below.
                            int formFieldId = Convert.ToInt32(grid.Rows[i].Cells[0].Value);

                            if (formFieldId > 0)
                            {
                                cmd.CommandText = "UPDATE FormFields SET Title = :title, Template = :template, Prefix = :prefix, Suffix = :suffix, GetTemplate = :gettemplate, SetTemplate = :settemplate, IsDefaultField = :isdefaultfield WHERE FormFieldID = :formfieldid";
                            }
                            else
                            {
                                cmd.CommandText = "INSERT INTO FormFields (ProfileID, Title, Template, Prefix, Suffix, GetTemplate, SetTemplate, IsDefaultField) VALUES (:profileid, :title, :template, :prefix, :suffix, :gettemplate, :settemplate, :isdefaultfield)";
                            }

                            string title = "?";
                            // Title falls back to "?" when the cell is null or its text is empty.
                            if (grid.Rows[i].Cells[1].Value != null && !string.IsNullOrEmpty(grid.Rows[i].Cells[1].Value.ToString()))
                            {
                                title = grid.Rows[i].Cells[1].Value.ToString();
                            }

                            cmd.Parameters.Add("title", DbType.String).Value = title;
                            cmd.Parameters.Add("template", DbType.String).Value = grid.Rows[i].Cells[2].Value;
                            // Cells 3 to 6 are bound as raw cell values; a null cell is passed as
                            // null rather than an empty string.
                            cmd.Parameters.Add("prefix", DbType.String).Value = grid.Rows[i].Cells[3].Value;
                            cmd.Parameters.Add("suffix", DbType.String).Value = grid.Rows[i].Cells[4].Value;
                            cmd.Parameters.Add("gettemplate", DbType.String).Value = grid.Rows[i].Cells[5].Value;
                            cmd.Parameters.Add("settemplate", DbType.String).Value = grid.Rows[i].Cells[6].Value;
                            // A null flag cell converts to false before GetIntFromBoolean turns it
                            // into the stored integer.
                            cmd.Parameters.Add("isdefaultfield", DbType.Int32).Value = TimeBender.Helpers.GetIntFromBoolean(Convert.ToBoolean(grid.Rows[i].Cells[7].Value));
                            cmd.Parameters.Add("formfieldid", DbType.Int32).Value = formFieldId;
                            cmd.Parameters.Add("profileid", DbType.Int32).Value = profileId;

                            cmd.ExecuteNonQuery();
                        }
                    }
                    conn.Close();
                }
            }

            /// <summary>
            /// Saves one profile and returns its id. A positive ProfileId updates that row. A
            /// ProfileId of 0 inserts a row, then reads the new id back and writes it into the
            /// passed object before returning it.
            /// </summary>
            public static int SetProfile(Profile profile)
            {
                // Uses TimeBender.SqLite.GetSqLiteConnection rather than
                // Database.Storage.GetConnectionString, which the child-record methods use.
                using (SQLiteConnection conn = new SQLiteConnection(TimeBender.SqLite.GetSqLiteConnection()))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        // A ProfileId above zero selects the UPDATE; 0 or any negative value
                        // selects the INSERT.
                        if (profile.ProfileId > 0)
                        {
                            cmd.CommandText = "UPDATE Profiles SET Title = :title, BasePath = :basepath, Description = :description, WrapperHTML = :wrapperhtml, ClearHTML = :clearhtml, GridHTML = :gridhtml, CodeTemplate = :codetemplate WHERE ProfileID = :profileid";
                        }
                        else
                        {
                            cmd.CommandText = "INSERT INTO Profiles (Title, BasePath, Description, WrapperHTML, ClearHTML, GridHTML, CodeTemplate) VALUES (:title, :basepath, :description, :wrapperhtml, :clearhtml, :gridhtml, :codetemplate)";
                        }

                        // Binds all eight parameters for either statement; only the UPDATE refers
                        // to profileid.
                        cmd.Parameters.Add("title", DbType.String).Value = profile.Title;
                        cmd.Parameters.Add("basepath", DbType.String).Value = profile.BasePath;
                        cmd.Parameters.Add("description", DbType.String).Value = profile.Description;
                        cmd.Parameters.Add("wrapperhtml", DbType.String).Value = profile.WrapperHTML;
                        cmd.Parameters.Add("clearhtml", DbType.String).Value = profile.ClearHTML;
                        cmd.Parameters.Add("gridhtml", DbType.String).Value = profile.GridHTML;
                        cmd.Parameters.Add("codetemplate", DbType.String).Value = profile.CodeTemplate;
                        cmd.Parameters.Add("profileid", DbType.Int32).Value = profile.ProfileId;

                        // The UPDATE or INSERT runs on its own command before the id lookup reuses
                        // the same connection.
                        cmd.ExecuteNonQuery();
                    }

                    //Get the last profile id
                    if (profile.ProfileId.Equals(0))
                    {
                        // Only an id of exactly 0 reaches this lookup, so a negative ProfileId
                        // inserts a row but returns the negative value unchanged. The lookup
                        // treats the row with the largest ProfileID as the one just inserted.
                        using (SQLiteCommand cmd = new SQLiteCommand(conn))
                        {
                            cmd.CommandText = "SELECT * From Profiles ORDER BY ProfileID DESC LIMIT 1";

                            using (SQLiteDataReader dr = cmd.ExecuteReader())
                            {
                                while (dr.Read())
                                {
                                    // The column value is turned into text and then parsed, so the
                                    // id read back must fit in an Int32.
                                    profile.ProfileId = Convert.ToInt32(dr["ProfileID"].ToString());
                                }
                            }

                        }
                    }
                    conn.Close();
                    // The returned id is also stored on the profile argument, so callers holding
                    // that object see the new id too.
                    return profile.ProfileId;
                }
            }

            /// <summary>
            /// Loads one profile with all its columns. If no row matches profileId, the freshly
            /// constructed Profile is returned with its default values, never null.
            /// </summary>
            public static Profile GetProfile(int profileId)
            {
                Profile profile = new Profile();
                using (SQLiteConnection conn = new SQLiteConnection(TimeBender.SqLite.GetSqLiteConnection()))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = "SELECT * From Profiles WHERE ProfileID = :profileid";
                        cmd.Parameters.Add("profileid", DbType.Int32).Value = profileId;

                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            // With no matching row the loop body never runs; with more than one,
                            // the last row read wins.
                            while (dr.Read())
                            {
                                // Convert.ToInt32 on the raw value throws OverflowException for an
                                // id outside the Int32 range. ProfileId_s keeps the same id as
                                // text.
                                profile.ProfileId = Convert.ToInt32(dr["ProfileID"]);
                                profile.ProfileId_s = dr["ProfileID"].ToString();
                                profile.Title = dr["Title"].ToString();
                                profile.BasePath = dr["BasePath"].ToString();
                                profile.Description = dr["Description"].ToString();
                                profile.WrapperHTML = dr["WrapperHTML"].ToString();
                                profile.ClearHTML = dr["ClearHTML"].ToString();
                                profile.GridHTML = dr["GridHTML"].ToString();
                                profile.CodeTemplate = dr["CodeTemplate"].ToString();
                            }
                        }
                    }

                    conn.Close();
                }

                return profile;
            }

            /// <summary>
            /// Loads one page template by id and returns a new PageTemplate with default values
            /// when no row matches.
            /// </summary>
            public static PageTemplate GetPageTemplate(int pageTemplateId)
            {
                PageTemplate pageTemplate = new PageTemplate();
                using (SQLiteConnection conn = new SQLiteConnection(TimeBender.SqLite.GetSqLiteConnection()))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = "SELECT * From PageTemplates WHERE PageTemplateID = :pagetemplateid";
                        cmd.Parameters.Add("pagetemplateid", DbType.Int32).Value = pageTemplateId;

                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            // Fills the single result object on each row read, so only the last
                            // matching row remains.
                            while (dr.Read())
                            {
                                pageTemplate.PageTemplateId = Convert.ToInt32(dr["PageTemplateID"]);
                                pageTemplate.PageTemplateId_s = dr["PageTemplateID"].ToString();
                                pageTemplate.ProfileId = Convert.ToInt32(dr["ProfileID"]);
                                pageTemplate.Title = dr["Title"].ToString();
                                pageTemplate.Template = dr["Template"].ToString();
                            }
                        }
                    }

                    conn.Close();
                }

                return pageTemplate;
            }

            /// <summary>
            /// Duplicates a profile with all its children. The profile is saved first to get the
            /// new id. Then page templates, form fields and grid column types are read from the
            /// source profile, given zero ids and the new ProfileId, and saved through the
            /// collection savers so each one inserts.
            /// </summary>
            public static void CopyProfile(int profileId)
            {
                Profile profile = GetProfile(profileId);
                // GetProfile constructs its result before querying, so the object here is non-null
                // whether or not a row was found.
                if (profile != null)
                {
                    //Copy the profile                
                    profile.ProfileId = 0;
                    // The copy's title gets " - Copy" appended, so "Blog" becomes "Blog - Copy".
                    profile.Title = string.Format("{0} - Copy", profile.Title);

                    // Because ProfileId was set to 0 above, SetProfile inserts a row and returns
                    // the new id that every copied child needs.
                    int profileIdNew = SetProfile(profile);

                    //Copy the page templates
                    List<PageTemplate> pageTemplates = GetPageTemplates(profileId);
                    foreach (PageTemplate pageTemplate in pageTemplates)
                    {
                        // Zeroing the id makes SetPageTemplatesFromCollection take its INSERT
                        // branch. Repointing ProfileId attaches the inserted copy to the new
                        // profile instead of the source.
                        pageTemplate.PageTemplateId = 0;
                        pageTemplate.PageTemplateId_s = "0";
                        pageTemplate.ProfileId = profileIdNew;
                    }
                    // Inserts every copied template as a new row; the source profile's templates
                    // are left untouched.
                    SetPageTemplatesFromCollection(pageTemplates);

                    //Copy the form fields
                    List<FormField> formFields = GetFormFields(profileId);
                    foreach (FormField formField in formFields)
                    {
                        // Same reset as for page templates: id 0 forces an insert, and ProfileId
                        // points the copy at the new profile.
                        formField.FormFieldId = 0;
                        formField.FormFieldId_s = "0";
                        formField.ProfileId = profileIdNew;
                    }
                    SetFormFieldsFromCollection(formFields);


                    // Grid column types are copied the same way, with ids zeroed and ownership
                    // moved before SetGridColumnTypesFromCollection inserts them.
                    List<GridColumnType> gridColumnTypes = GetGridColumnTypes(profileId);
                    foreach (GridColumnType gridColumnType in gridColumnTypes)
                    {
                        gridColumnType.GridColumnTypeId = 0;
                        gridColumnType.GridColumnTypeId_s = "0";
                        gridColumnType.ProfileId = profileIdNew;
                    }

                    // Each copied step runs on its own connection with no shared transaction, so a
                    // failure here leaves the new profile with only some of its children.
                    SetGridColumnTypesFromCollection(gridColumnTypes);


                }
            }

            /// <summary>
            /// Deletes one form field by id; an id that matches no row removes nothing and raises
            /// no error.
            /// </summary>
            public static void DeleteFormField(int formFieldId)
            {
                using (SQLiteConnection conn = new SQLiteConnection(TimeBender.SqLite.GetSqLiteConnection()))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = "DELETE From FormFields WHERE FormFieldID = :formfieldid";
                        cmd.Parameters.Add("formfieldid", DbType.Int32).Value = formFieldId;

                        cmd.ExecuteNonQuery();
                    }

                    conn.Close();
                }
            }

            /// <summary>
            /// Deletes one page template by id; used by SetPageTemplatesFromGrid for templates
            /// missing from the grid.
            /// </summary>
            public static void DeletePageTemplate(int pageTemplateId)
            {
                using (SQLiteConnection conn = new SQLiteConnection(TimeBender.SqLite.GetSqLiteConnection()))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = "DELETE From PageTemplates WHERE PageTemplateID = :pagetemplateid";
                        cmd.Parameters.Add("pagetemplateid", DbType.Int32).Value = pageTemplateId;

                        cmd.ExecuteNonQuery();
                    }

                    conn.Close();
                }
            }

            /// <summary>
            /// Deletes one grid column type by id; used by SetGridColumnTypesFromGrid for entries
            /// missing from the grid.
            /// </summary>
            public static void DeleteGridColumnType(int gridColumnTypeId)
            {
                using (SQLiteConnection conn = new SQLiteConnection(TimeBender.SqLite.GetSqLiteConnection()))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = "DELETE From GridColumnTypes WHERE GridColumnTypeID = :gridcolumntypeid";
                        cmd.Parameters.Add("gridcolumntypeid", DbType.Int32).Value = gridColumnTypeId;

                        cmd.ExecuteNonQuery();
                    }

                    conn.Close();
                }
            }

            /// <summary>
            /// Removes a profile with everything owned by it. Page templates, form fields and grid
            /// column types are deleted before the profile row, using four separate commands on one
            /// connection and no transaction.
            /// </summary>
            public static void DeleteProfile(int profileId)
            {
                using (SQLiteConnection conn = new SQLiteConnection(TimeBender.SqLite.GetSqLiteConnection()))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = "DELETE From PageTemplates WHERE ProfileID = :profileid";
                        cmd.Parameters.Add("profileid", DbType.Int32).Value = profileId;                    

                        cmd.ExecuteNonQuery();
                    }

                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = "DELETE From FormFields WHERE ProfileID = :profileid";
                        cmd.Parameters.Add("profileid", DbType.Int32).Value = profileId;

                        cmd.ExecuteNonQuery();
                    }

                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = "DELETE From GridColumnTypes WHERE ProfileID = :profileid";
                        cmd.Parameters.Add("profileid", DbType.Int32).Value = profileId;

                        cmd.ExecuteNonQuery();
                    }
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        // The profile row goes last, after its child rows are gone, so no child
                        // row is left pointing at a deleted ProfileID.
                        cmd.CommandText = "DELETE From Profiles WHERE ProfileID = :profileid";
                        cmd.Parameters.Add("profileid", DbType.Int32).Value = profileId;

                        cmd.ExecuteNonQuery();
                    }

                    conn.Close();
                }
            }

            /// <summary>
            /// Lists every profile ordered by title. Only ProfileID, Title, Description,
            /// WrapperHTML and ClearHTML are filled, so callers needing BasePath, GridHTML or
            /// CodeTemplate must load the profile through GetProfile.
            /// </summary>
            public static List<Profile> GetProfiles()
            {
                List<Profile> profiles = new List<Profile>();

                using (SQLiteConnection conn = new SQLiteConnection(TimeBender.SqLite.GetSqLiteConnection()))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = "SELECT * From Profiles ORDER By Title ASC";

                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                // Each row gets a new Profile object; an empty table returns an
                                // empty list, not null.
                                Profile profile = new Profile();
                                profile.ProfileId = Convert.ToInt32(dr["ProfileID"]);
                                profile.ProfileId_s = dr["ProfileID"].ToString();
                                profile.Title = dr["Title"].ToString();
                                profile.Description = dr["Description"].ToString();
                                profile.WrapperHTML = dr["WrapperHTML"].ToString();
                                profile.ClearHTML = dr["ClearHTML"].ToString();
                                profiles.Add(profile);
                            }
                        }
                    }

                    conn.Close();
                }

                return profiles;
            }

            /// <summary>
            /// Returns the grid column types of one profile ordered by title, or an empty list when
            /// there are none; SetGridColumnTypesFromGrid and CopyProfile both build on it.
            /// </summary>
            public static List<GridColumnType> GetGridColumnTypes(int profileId)
            {
                List<GridColumnType> gridColumnTypes = new List<GridColumnType>();
                using (SQLiteConnection conn = new SQLiteConnection(Database.Storage.GetConnectionString()))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = "SELECT * From GridColumnTypes WHERE ProfileID = :profileid ORDER BY Title ASC";
                        cmd.Parameters.Add("profileid", DbType.Int32).Value = profileId;

                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                GridColumnType gridColumnType = new GridColumnType();
                                gridColumnType.GridColumnTypeId = Convert.ToInt32(dr["GridColumnTypeID"]);
                                gridColumnType.GridColumnTypeId_s = dr["GridColumnTypeID"].ToString();
                                gridColumnType.ProfileId = Convert.ToInt32(dr["ProfileID"]);
                                gridColumnType.Title = dr["Title"].ToString();
                                gridColumnType.Template = dr["Template"].ToString();
                                // The stored flag is read as text, parsed to an int and passed to
                                // GetBooleanFromInt. A NULL in the column reads as an empty
                                // string, which Convert.ToInt32 rejects with a FormatException.
                                gridColumnType.IsDefaultField = TimeBender.Helpers.GetBooleanFromInt(Convert.ToInt32(dr["IsDefaultField"].ToString()));
                                gridColumnTypes.Add(gridColumnType);
                            }
                        }
                    }

                    conn.Close();
                }

                return gridColumnTypes;
            }

            /// <summary>
            /// Returns the form fields of one profile ordered by title, with each text column read
            /// through ToString, so a NULL column becomes an empty string.
            /// </summary>
            public static List<FormField> GetFormFields(int profileId)
            {
                List<FormField> formFields = new List<FormField>();
                using (SQLiteConnection conn = new SQLiteConnection(Database.Storage.GetConnectionString()))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = "SELECT * From FormFields WHERE ProfileID = :profileid ORDER BY Title ASC";
                        cmd.Parameters.Add("profileid", DbType.Int32).Value = profileId;

                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                FormField formField = new FormField();
                                formField.FormFieldId = Convert.ToInt32(dr["FormFieldID"]);
                                formField.FormFieldId_s = dr["FormFieldID"].ToString();
                                formField.ProfileId = Convert.ToInt32(dr["ProfileID"]);
                                formField.Title = dr["Title"].ToString();
                                formField.Template = dr["Template"].ToString();
                                formField.Prefix = dr["Prefix"].ToString();
                                formField.Suffix = dr["Suffix"].ToString();
                                formField.GetTemplate = dr["GetTemplate"].ToString();
                                formField.SetTemplate = dr["SetTemplate"].ToString();
                                // The flag is parsed the same way as for grid column types, so a
                                // NULL IsDefaultField throws FormatException here as well.
                                formField.IsDefaultField = TimeBender.Helpers.GetBooleanFromInt(Convert.ToInt32(dr["IsDefaultField"].ToString()));
                                formFields.Add(formField);
                            }
                        }
                    }

                    conn.Close();
                }

                return formFields;
            }

            /// <summary>
            /// Returns the page templates of one profile ordered by title; used by
            /// SetPageTemplatesFromGrid to find templates to delete and by CopyProfile to find
            /// templates to duplicate.
            /// </summary>
            public static List<PageTemplate> GetPageTemplates(int profileId)
            {
                List<PageTemplate> pageTemplates = new List<PageTemplate>();
                using (SQLiteConnection conn = new SQLiteConnection(Database.Storage.GetConnectionString()))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = "SELECT * From PageTemplates WHERE ProfileID = :profileid ORDER BY Title ASC";
                        cmd.Parameters.Add("profileid", DbType.Int32).Value = profileId;

                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                PageTemplate pageTemplate = new PageTemplate();
                                // Both the numeric id and its text form PageTemplateId_s are
                                // filled from the same column, so the two always agree on loaded
                                // objects.
                                pageTemplate.PageTemplateId = Convert.ToInt32(dr["PageTemplateID"]);
                                pageTemplate.PageTemplateId_s = dr["PageTemplateID"].ToString();
                                pageTemplate.ProfileId = Convert.ToInt32(dr["ProfileID"]);
                                pageTemplate.Title = dr["Title"].ToString();
                                pageTemplate.Template = dr["Template"].ToString();
                                pageTemplates.Add(pageTemplate);
                            }
                        }
                    }

                    conn.Close();
                }

                return pageTemplates;
            }
        }
    }
}
