/*
 * Shows the session's pages in an editable grid and turns a single page into a finished file.
 * LoadPages rebuilds every column and row from the shared pages list and the templates stored for
 * ProfileId. BuildPage first calls GetPageOutput, which fills the page's template by replacing
 * placeholders with the page's own values, and then writes that text to disk, asking before it
 * overwrites a file. Data, ProfileId and pages are members shared with the rest of the form, so
 * the grid and the output both reflect whatever the pages list holds when they run. The remaining
 * handlers open the website, close the form through the back-button logic and dispose of the form.
 */
using System;
using System.Collections.Generic;
using static App.ProfileData.ProfileDataAccess;
using static App.ProfileData.Models;
using MetroFramework;
using MetroFramework.Forms;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace a
{
    public partial class MainForm : MetroForm
    {
        // Builds the pages grid from the session's pages
        private void LoadPages()
        {
            // Both rows and columns are cleared so that calling this again rebuilds the grid
            // instead of adding a second set of columns.
            pageGrid.Rows.Clear();
            pageGrid.Columns.Clear();

            // setup columns
            DataGridViewTextBoxColumn tbId = new DataGridViewTextBoxColumn()
            {
                HeaderText = "ID",
                Name = "tbId",
                Visible = false
            };
            // The hidden column keeps each page's Id in its row without showing it to the user.
            pageGrid.Columns.Add(tbId);

            // setup columns
            DataGridViewTextBoxColumn tbTitle = new DataGridViewTextBoxColumn()
            {
                HeaderText = "Title *",
                Name = "tbTitle",
                MinimumWidth = 120
            };
            pageGrid.Columns.Add(tbTitle);

            DataGridViewTextBoxColumn tbLabel = new DataGridViewTextBoxColumn()
            {
                HeaderText = "Label",
                Name = "tbLabel",
                MinimumWidth = 120
            };
            pageGrid.Columns.Add(tbLabel);

            DataGridViewTextBoxColumn tbPath = new DataGridViewTextBoxColumn()
            {
                HeaderText = "Path *",
                Name = "tbPath",
                MinimumWidth = 169
            };
            pageGrid.Columns.Add(tbPath);

            DataGridViewComboBoxColumn ddlPageTemplate = new DataGridViewComboBoxColumn()
            {
                HeaderText = "Page template *",
                Name = "ddlPageTemplate",
                ValueMember = "PageTemplateId_s",
                DisplayMember = "Title",
                MinimumWidth = 100
            };
            List<PageTemplate> templates = Data.GetPageTemplates(ProfileId);
            foreach (PageTemplate template in templates)
            {
                ddlPageTemplate.Items.Add(template);
            }
            if (templates.Count > 0)
            {
                // The placeholder item goes in at index 0 with id "0", so a page whose
                // PageTemplateId is 0 shows this text instead of a real template.
                ddlPageTemplate.Items.Insert(0, new PageTemplate { Title = "Select...", PageTemplateId_s = "0" });
            }
            else
            {
                ddlPageTemplate.Items.Insert(0, new PageTemplate { Title = "No templates available...", PageTemplateId_s = "0" });
            }
            // A combo cell's value must match some item's PageTemplateId_s string, which is why
            // the row values below pass PageTemplateId through ToString().
            pageGrid.Columns.Add(ddlPageTemplate);

            // Actions; a link column takes its link settings once it is in the grid, since Mono
            // fails to set them on a column that belongs to no grid yet.
            {
                DataGridViewLinkColumn linkView = new DataGridViewLinkColumn()
                {
                    HeaderText = string.Empty,
                    Name = "lbPreview",
                    MinimumWidth = 80
                };
                pageGrid.Columns.Add(linkView);
                linkView.Text = "View results";
                linkView.UseColumnTextForLinkValue = true;
                // FromName looks up the system colour by its name, so links take the theme's
                // hot-track colour.
                linkView.LinkColor = Color.FromName("HotTrack");
                linkView.ActiveLinkColor = Color.FromName("HotTrack");
                linkView.TrackVisitedState = false;

                DataGridViewLinkColumn linkGenerate = new DataGridViewLinkColumn()
                {
                    HeaderText = string.Empty,
                    Name = "lbGenerate",
                    MinimumWidth = 70
                };
                pageGrid.Columns.Add(linkGenerate);
                linkGenerate.Text = "Build page";
                linkGenerate.UseColumnTextForLinkValue = true;
                linkGenerate.LinkColor = Color.FromName("HotTrack");
                linkGenerate.ActiveLinkColor = Color.FromName("HotTrack");
                linkGenerate.TrackVisitedState = false;

                foreach (Page page in pages)
                {
                    // Only five values are given for seven columns; the two link cells show their
                    // column's Text because UseColumnTextForLinkValue is set.
                    pageGrid.Rows.Add(new object[] { page.Id, page.Title, page.Label, page.Path, page.PageTemplateId.ToString() });
                }
            }
        }

        // Returns the generated output for the given page
        private string GetPageOutput(int pageId)
        {
            // An unknown pageId, a missing template or an empty template all leave this empty, and
            // every replacement below then has nothing to act on.
            string result = string.Empty;
            Page page = pages.FirstOrDefault(x => x.Id == pageId);
            if (page != null)
            {
                PageTemplate template = Data.GetPageTemplate(page.PageTemplateId);
                if (template != null && !string.IsNullOrEmpty(template.Template))
                {
                    result = template.Template;
                }
                // Each placeholder is replaced only when the matching page value is non-empty, so
                // an empty Title leaves "{{page-title}}" in the output. Example:
                // "<h1>{{page-title}}</h1>" with Title "Home" becomes "<h1>Home</h1>".
                if (result.Contains("{{page-title") && !(string.IsNullOrEmpty(page.Title)))
                {
                    result = result.Replace("{{page-title}}", page.Title);
                }
                if (result.Contains("{{page-label") && !(string.IsNullOrEmpty(page.Label)))
                {
                    result = result.Replace("{{page-label}}", page.Label);
                }
                // The replacements run in this order on the growing result, so a title that itself
                // contains "{{page-path}}" is expanded by this later step.
                if (result.Contains("{{page-path") && !(string.IsNullOrEmpty(page.Path)))
                {
                    string path = page.Path;
                    // The profile is loaded only when the path uses "{{root}}"; with BasePath
                    // "/site", "{{root}}/about" becomes "/site/about". An empty BasePath leaves
                    // "{{root}}" in place.
                    if (path.Contains("{{root}}"))
                    {
                        Profile profile = Data.GetProfile(ProfileId);
                        if (profile != null && !string.IsNullOrEmpty(profile.BasePath))
                        {
                            path = path.Replace("{{root}}", profile.BasePath);
                        }
                    }

                    result = result.Replace("{{page-path}}", path);
                }

                // These three placeholders take the page's stored form, grid and code results as
                // they are.
                if (result.Contains("{{form}}") && !(string.IsNullOrEmpty(page.FormResults)))
                {
                    result = result.Replace("{{form}}", page.FormResults);
                }
                if (result.Contains("{{grid}}") && !(string.IsNullOrEmpty(page.GridResults)))
                {
                    result = result.Replace("{{grid}}", page.GridResults);
                }
                if (result.Contains("{{code}}") && !(string.IsNullOrEmpty(page.CodeResults)))
                {
                    result = result.Replace("{{code}}", page.CodeResults);
                }
            }
            return result;
        }

        // Writes the generated page to the given file
        private void BuildPage(int pageId, string fileName)
        {
            // The output is built before the profile check, but nothing is written when the
            // profile cannot be found.
            string output = GetPageOutput(pageId);

            // get profile
            Profile profile = Data.GetProfile(ProfileId);
            if (profile != null)
            {
                if (fileName.Contains("{{root}}"))
                {
                    // This is the same "{{root}}" substitution as for page paths, but here it runs
                    // without first checking that BasePath is non-empty.
                    fileName = fileName.Replace("{{root}}", profile.BasePath);
                }

                // GetDirectoryName throws on an invalid path and returns null for a root, which
                // Directory.CreateDirectory rejects; the catch covers both.
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                }
                catch
                {
                    ShowNotification("Could not create directories. Check your filename and try again");
                }

                try
                {
                    if (File.Exists(fileName))
                    {
                        // Only a Yes answer writes the file; any other answer leaves the existing
                        // file and shows nothing.
                        if (ShowMessage("Page already exists", "Do you want to overwrite the current file?", true, false) == DialogResult.Yes)
                        {
                            File.WriteAllText(fileName, output);
                            ShowNotification("Your page has been build"); // final confirmation
                        }
                    }
                    else
                    {
                        File.WriteAllText(fileName, output);
                        ShowNotification("Your page has been build"); // final confirmation
                    }
                }
                catch
                {
                    // Exceptions from the existence check or from WriteAllText, for example a bad
                    // path or no write access, end up here.
                    ShowNotification("Something went wrong, check the filename and try again");
                }
            }
        }

        // Loads the website in your default browser
        private void WebsiteLink_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo("http://www.product-site.example");
                // Starting a process from a web address hands it to the shell, which opens the
                // user's default browser; any failure falls through to the catch.
                System.Diagnostics.Process.Start(sInfo);
            }
            catch
            {
                ShowNotification("Could not find your default browser");
            }
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            // Closing reuses the back-button handler, so both buttons behave the same way.
            BackButtonClick(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            // The designer's component container is released only when disposing explicitly, not
            // during finalization, and then the base form disposes itself.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
