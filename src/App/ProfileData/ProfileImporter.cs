/*
 * Reads a profile export file and stores each profile as new database records, together with its
 * page templates, form fields and grid column types. It returns how many profiles were parsed. The
 * whole file is parsed into Profile objects before any database write begins, so a malformed file
 * fails before anything is stored. The new id of each saved profile is set on its children before
 * they are saved.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using static App.ProfileData.Models;

namespace App.ProfileData {
    class ProfileImporter
    {
        /// <summary>
        /// Expects the layout that ProfileExporter writes. Elements are looked up by name, so their
        /// order inside a profile does not matter.
        /// </summary>
        public static int ImportProfiles(string path)
        {
            int count;
            try
            {
                List<Profile> importProfiles = new List<Profile>();

                XmlDocument xDoc = new XmlDocument();
                // With no resolver, the document fetches no external DTDs or entities while it
                // loads.
                xDoc.XmlResolver = null;
                xDoc.Load(path);

                XmlNode pNode = xDoc.SelectSingleNode("/profiles");
                // Every child node of the root is treated as a profile. A missing root or element
                // makes SelectSingleNode return null, the InnerText access then throws, and the
                // method returns 0.
                foreach (XmlNode profNode in pNode.ChildNodes)
                {
                    Profile importProfile = new Profile();
                    // Imported titles get a suffix, so a profile titled Blog is stored as Blog
                    // (Imported).
                    importProfile.Title = profNode.SelectSingleNode("title").InnerText + " (Imported)";
                    importProfile.BasePath = profNode.SelectSingleNode("basepath").InnerText;
                    importProfile.Description = profNode.SelectSingleNode("description").InnerText;
                    importProfile.WrapperHTML = profNode.SelectSingleNode("wrapperhtml").InnerText;
                    importProfile.ClearHTML = profNode.SelectSingleNode("clearhtml").InnerText;
                    importProfile.GridHTML = profNode.SelectSingleNode("gridhtml").InnerText;
                    importProfile.CodeTemplate = profNode.SelectSingleNode("codetemplate").InnerText;

                    XmlNode ptNode = profNode.SelectSingleNode("pagetemplates");
                    foreach (XmlNode pagetemNode in ptNode.ChildNodes)
                    {
                        PageTemplate pageTemp = new PageTemplate();
                        pageTemp.Title = pagetemNode.SelectSingleNode("title").InnerText;
                        pageTemp.Template = pagetemNode.SelectSingleNode("template").InnerText;
                        importProfile.pageTemplates.Add(pageTemp);
                    }

                    XmlNode ffNode = profNode.SelectSingleNode("formfields");
                    foreach (XmlNode formfieldNode in ffNode.ChildNodes)
                    {
                        FormField formfield = new FormField();
                        formfield.Title = formfieldNode.SelectSingleNode("title").InnerText;
                        formfield.Template = formfieldNode.SelectSingleNode("template").InnerText;
                        // Convert.ToInt32 throws on non-numeric text; of the numeric values only 1
                        // becomes true, so 0 and 2 both give false.
                        formfield.IsDefaultField = Utilities.Helpers.GetBooleanFromInt(Convert.ToInt32(formfieldNode.SelectSingleNode("isdefaultfield").InnerText));
                        formfield.Prefix = formfieldNode.SelectSingleNode("prefix").InnerText;
                        formfield.Suffix = formfieldNode.SelectSingleNode("suffix").InnerText;
                        formfield.GetTemplate = formfieldNode.SelectSingleNode("gettemplate").InnerText;
                        formfield.SetTemplate = formfieldNode.SelectSingleNode("settemplate").InnerText;
                        importProfile.formFields.Add(formfield);
                    }

                    XmlNode gcnNode = profNode.SelectSingleNode("gridcolumntypes");
                    foreach (XmlNode gridcolumntypeNode in gcnNode.ChildNodes)
                    {
                        GridColumnType gridcolumntype = new GridColumnType();
                        gridcolumntype.Title = gridcolumntypeNode.SelectSingleNode("title").InnerText;
                        gridcolumntype.Template = gridcolumntypeNode.SelectSingleNode("template").InnerText;
                        gridcolumntype.IsDefaultField = Utilities.Helpers.GetBooleanFromInt(Convert.ToInt32(gridcolumntypeNode.SelectSingleNode("isdefaultfield").InnerText));
                        importProfile.gridColumnTypes.Add(gridcolumntype);
                    }

                    importProfiles.Add(importProfile);
                }

                foreach (Profile importProfile in importProfiles)
                {
                    // SetProfile returns the new profile id. Children are saved only when that id
                    // is positive, and they are tagged with it first so that they link to the
                    // newly stored profile.
                    int profileId = ProfileDataAccess.Data.SetProfile(importProfile);
                    if (profileId > 0)
                    {
                        foreach (PageTemplate pageTemp in importProfile.pageTemplates)
                        {
                            pageTemp.ProfileId = profileId;
                        }
                        ProfileDataAccess.Data.SetPageTemplatesFromCollection(importProfile.pageTemplates);

                        foreach (FormField field in importProfile.formFields)
                        {
                            field.ProfileId = profileId;
                        }
                        ProfileDataAccess.Data.SetFormFieldsFromCollection(importProfile.formFields);

                        foreach (GridColumnType type in importProfile.gridColumnTypes)
                        {
                            type.ProfileId = profileId;
                        }
                        ProfileDataAccess.Data.SetGridColumnTypesFromCollection(importProfile.gridColumnTypes);
                    }
                }

                // The count includes profiles whose SetProfile id was not positive and whose
                // children were therefore not saved.
                count = importProfiles.Count;
            }
            catch (Exception)
            {
                // Exceptions from loading, parsing or saving all collapse to 0.
                count = 0;
            }
            return count;
        }
    }
}
