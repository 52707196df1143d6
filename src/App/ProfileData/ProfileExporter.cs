/*
 * Writes the chosen profiles to one XML file, each with its page templates, form fields and grid
 * column types, and returns how many were written. Every profile is loaded in full before
 * XmlWriter.Create is called, so an exception while loading stops before the file is opened.
 * ProfileImporter reads back these element names and the 1/0 flag encoding, so both sides must
 * change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using static App.ProfileData.Models;

namespace App.ProfileData
{
    class ProfileExporter
    {
        /// <summary>
        /// Exports a list of profile IDs to an XML file
        /// </summary>
        /// <param name="profileIds"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static int ExportProfiles(List<int> profileIds, string path)
        {
            // This ends up as the number of profiles exported, or 0 after any failure, so the
            // result alone cannot tell an empty export from a failed one.
            int count;
            try
            {
                List<Profile> exportProfiles = new List<Profile>();
                Profile exportProfile;
                foreach (int profileId in profileIds)
                {
                    // Each profile is assembled with its three child collections here, so the
                    // writing loop below needs no further database access.
                    exportProfile = ProfileDataAccess.Data.GetProfile(profileId);
                    exportProfile.pageTemplates = ProfileDataAccess.Data.GetPageTemplates(profileId);
                    exportProfile.formFields = ProfileDataAccess.Data.GetFormFields(profileId);
                    exportProfile.gridColumnTypes = ProfileDataAccess.Data.GetGridColumnTypes(profileId);
                    exportProfiles.Add(exportProfile);
                }

                // The using block flushes and closes the writer before count is set, so a nonzero
                // return means the document was fully written.
                using (XmlWriter writer = XmlWriter.Create(path))
                {
                    writer.WriteStartDocument();

                    // The comment sits before the root element, so it is not among the child nodes
                    // the importer iterates.
                    writer.WriteComment("TimeBender export definition v" + Defaults.GetDefaultVersion());
                    // With an empty id list the file still gets an empty profiles root, and the
                    // method returns 0.
                    writer.WriteStartElement("profiles");

                    foreach (Profile exportProf in exportProfiles)
                    {
                        writer.WriteStartElement("profile");

                        // Profile ids are not written, because the importer assigns new ones.
                        writer.WriteElementString("title", exportProf.Title);
                        writer.WriteElementString("basepath", exportProf.BasePath);
                        writer.WriteElementString("description", exportProf.Description);
                        writer.WriteElementString("wrapperhtml", exportProf.WrapperHTML);
                        writer.WriteElementString("clearhtml", exportProf.ClearHTML);
                        writer.WriteElementString("gridhtml", exportProf.GridHTML);
                        writer.WriteElementString("codetemplate", exportProf.CodeTemplate);

                        writer.WriteStartElement("pagetemplates");
                        foreach (PageTemplate template in exportProf.pageTemplates)
                        {
                            writer.WriteStartElement("pagetemplate");
                            writer.WriteElementString("title", template.Title);
                            writer.WriteElementString("template", template.Template);
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();

                        writer.WriteStartElement("formfields");
                        foreach (FormField field in exportProf.formFields)
                        {
                            writer.WriteStartElement("formfield");
                            writer.WriteElementString("title", field.Title);
                            writer.WriteElementString("template", field.Template);
                            // Flags are written as 1 or 0, and ProfileImporter turns only 1 back
                            // into true.
                            writer.WriteElementString("isdefaultfield", Utilities.Helpers.GetIntFromBoolean(field.IsDefaultField).ToString());
                            writer.WriteElementString("prefix", field.Prefix);
                            writer.WriteElementString("suffix", field.Suffix);
                            writer.WriteElementString("gettemplate", field.GetTemplate);
                            writer.WriteElementString("settemplate", field.SetTemplate);
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();

                        writer.WriteStartElement("gridcolumntypes");
                        foreach (GridColumnType type in exportProf.gridColumnTypes)
                        {
                            writer.WriteStartElement("gridcolumntype");
                            writer.WriteElementString("title", type.Title);
                            writer.WriteElementString("template", type.Template);
                            writer.WriteElementString("isdefaultfield", Utilities.Helpers.GetIntFromBoolean(type.IsDefaultField).ToString());
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();

                        // This closes the profile element opened at the start of the loop; each
                        // list wrapper was already closed after its own loop.
                        writer.WriteEndElement();
                    }

                    writer.WriteEndDocument();
                }
                count = exportProfiles.Count;
            }
            catch (Exception)
            {
                // Any exception, from database access or from file writing, is swallowed and
                // reported only as a count of 0.
                count = 0;
            }
            return count;
        }
    }
}
