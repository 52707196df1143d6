using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static App.ProfileData.Models;

namespace App.ProfileData {
    class PageSaver {
        /// <summary>
        /// Builds the page list from the DataGridView of pages
        /// </summary>
        /// <param name="currentPages"></param>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static List<Page> UpdatePages(List<Page> currentPages, DataGridView grid, int profileId)
        {
            foreach (DataGridViewRow row in grid.Rows)
            {
                string title = GridCellDataAccess.Data.GetGridCellValue(row.Cells["tbTitle"]);
                string label = GridCellDataAccess.Data.GetGridCellValue(row.Cells["tbLabel"]);
                
                if (!string.IsNullOrEmpty(title))
                {
                    string path = GridCellDataAccess.Data.GetGridCellValue(row.Cells["tbPath"]);
                    // A titled row with no page template chosen gets 0, the "Select..." entry.
                    int.TryParse(GridCellDataAccess.Data.GetGridCellValue(row.Cells["ddlPageTemplate"]), out int pageTemplate);

                    Page page;
                    
                    // A row with no tbId value is a page not yet in the list; a row with an id
                    // updates the matching page in place.
                    if (row.Cells["tbId"].Value == null)
                    {
                        page = new Page();
                        // New ids follow the list size, e.g. with 3 pages the new page gets Id 4
                        // and IdText "4".
                        page.Id = currentPages.Count + 1;
                        page.IdText = (currentPages.Count + 1).ToString();
                    }
                    else
                    {
                        int id = Convert.ToInt32(GridCellDataAccess.Data.GetGridCellValue(row.Cells["tbId"]));
                        page = currentPages.FirstOrDefault(item => item.Id == id);
                    }

                    page.Title = title;
                    page.Label = label;
                    page.Path = path;
                    page.PageTemplateId = pageTemplate;
                    // Content is rebuilt from the template on every save, replacing any earlier
                    // content of the page.
                    page.Content = GetPageContent(pageTemplate);

                    // Added only after all fields are set, so the list never holds a half-filled
                    // page.
                    if (row.Cells["tbId"].Value == null) { currentPages.Add(page); } // add new page to the list
                }
            }
            
            // The same list passed in is changed and returned.
            return currentPages;
        }

        /// <summary>
        /// gets the page content using the page template ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetPageContent(int id)
        {
            string content = string.Empty;
            PageTemplate currentPageTemplate = ProfileDataAccess.Data.GetPageTemplate(id);
            if (currentPageTemplate != null && !string.IsNullOrEmpty(currentPageTemplate.Template)) // page template exists and has content
            {
                content = currentPageTemplate.Template;
            }
            return content;
        }
    }
}
