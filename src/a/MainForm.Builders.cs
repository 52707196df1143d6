/*
 * Builds two kinds of generated output, for the grid builder and the code builder, by expanding
 * templates against editable rows. Each {{columns}}…{{/columns}} block in a template is repeated
 * once for each included row, and its placeholders are filled from that row and from lookup grids
 * that LoadGridBuilder and LoadCodeBuilder load with the current profile's templates. Several
 * grids share the same handlers: dragging rows to reorder them, a right-click Delete menu, editors
 * that open as soon as a cell is entered, and an overlay editor that writes its text back to the
 * cell or text box that opened it. Each result is kept in the page chosen in its builder's combo,
 * and the pages grid saves, previews and builds those pages.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using App.ProfileData;
namespace a
{
    public partial class MainForm : MetroFramework.Forms.MetroForm
    {
        /// <summary>
        /// Several grids' MouseDown handlers call this. A right click opens a menu at the pointer,
        /// and Delete is added only when the click hit a data row. That grid and row index are
        /// parked in contextGrid and contextRowIndex, because the menu item's click handler
        /// receives no row of its own.
        /// </summary>
        void ShowRowContextMenu(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                DataGridView dgv = (DataGridView)sender;                

                ToolStripDropDownMenu menu = new ToolStripDropDownMenu();
                menu.ShowImageMargin = false;

                // HitTest returns -1 for headers and for empty space below the rows, so a value of
                // 0 or more means a real row was hit.
                int rIndex = dgv.HitTest(e.X, e.Y).RowIndex;
                if (rIndex >= 0)
                {
                    menu.Items.Add("Delete", null, DeleteContextRow);
                    contextGrid = dgv;
                    contextRowIndex = rIndex;
                }

                menu.Show(dgv, new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Uses the grid and row parked by ShowRowContextMenu, then resets both so that a stale
        /// pair is never reused; a contextRowIndex of -1 means nothing is pending.
        /// </summary>
        private void DeleteContextRow(object sender, System.EventArgs e)
        {
            if (contextGrid != null && contextRowIndex > -1)
            {
                // A DataGridView cannot remove its new-row placeholder (RemoveAt throws for it),
                // so that row is skipped, but the parked state is still reset below.
                if (!contextGrid.Rows[contextRowIndex].IsNewRow)
                {
                    contextGrid.Rows.RemoveAt(contextRowIndex);
                    ShowNotification("Row has been deleted");
                }

                contextRowIndex = -1;
                contextGrid = null;
            }
        }
        /// <summary>
        /// Gives a user-added grid builder row its defaults. "0" equals the ValueMember of the
        /// placeholder item that InitGridBuilderColumns puts first in the combo, so the row starts
        /// on that entry, and it starts included.
        /// </summary>
        void SetDefaultGridRowValues(object sender, DataGridViewRowEventArgs e)
		{
		    e.Row.Cells["ddlGridColumn"].Value = "0";
		    e.Row.Cells["cbInclude"].Value = true;
		}
        #region DataGridView: handling row re-ordering & population

        // A combo or text cell opens for editing as soon as it is entered.
        void ToggleEditors(object sender, DataGridViewCellEventArgs e)
        {
            ((DataGridView)sender).BeginEdit(true);
        }

        /// <summary>
        /// Index 2 is ddlGridColumn in the column order InitGridBuilderColumns builds, and
        /// tbTemplate in the order LoadGridBuilder gives gridColumnTypesGrid; the hint appears only
        /// for that column. Every selection also opens the cell's editor.
        /// </summary>
        void OnGridCellSelectionChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 2)
                gridHintLabel.Visible = true;
            else
                gridHintLabel.Visible = false;

            ToggleEditors(sender, e);
        }

		/// <summary>
		/// Starts the row drag shared by the builder grids. It stores the pressed row in
		/// dragRowIndex and a rectangle of DragSize centred on the press. For example, a 4×4 drag
		/// size and a press at (100, 50) give a box at (98, 48) that is 4 wide and 4 high. A press
		/// off the rows leaves the rectangle empty, so no drag can start.
		/// </summary>
		void RecordDragStart(object sender, MouseEventArgs e)
		{
			dragRowIndex = ((DataGridView)sender).HitTest(e.X, e.Y).RowIndex;
			if (dragRowIndex != -1)
			{
				Size dragSize = SystemInformation.DragSize;
				
				dragBounds = new Rectangle(new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);
			}
			else
				dragBounds = Rectangle.Empty;
		}
		
		/// <summary>
		/// Runs on MouseMove. A drag begins only while the left button is held, a press on a row
		/// has been recorded, and the pointer has left the small box, so a plain click never moves
		/// a row. The row object itself is the drag data that DropRow reads back.
		/// </summary>
		void StartRowDrag(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				if (dragBounds != Rectangle.Empty)
				{
					if (!dragBounds.Contains(e.X, e.Y))
					{
						DataGridView dgv = (DataGridView)sender;
						dgv.DoDragDrop(dgv.Rows[dragRowIndex], DragDropEffects.Move);
					}
				}
			}
		}
		
		/// <summary>
		/// DragOver handler. It allows the Move effect that DropRow checks, and it scrolls by one
		/// row for each event when the pointer passes fixed form positions. Positions are in form
		/// client coordinates against the 280 base: a Y of 363 or more scrolls down, 242 or less
		/// scrolls up, and anything in between does nothing.
		/// </summary>
		void AutoScrollOnDrag(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.Move;
			
			DataGridView dgv = (DataGridView)sender;
			
			// The 75 ms pause blocks each DragOver event, which limits scrolling to roughly one
			// row for each pause.
			System.Threading.Thread.Sleep(75);
			
			Point upperPoint = new Point(0, 280);
			
			Point currentPoint = this.PointToClient(System.Windows.Forms.Cursor.Position);
			if (currentPoint.Y >= (upperPoint.Y + 83))
			{
				if (dgv.FirstDisplayedScrollingRowIndex < dgv.Rows.Count)
				{
					dgv.FirstDisplayedScrollingRowIndex = dgv.FirstDisplayedScrollingRowIndex + 1;
				}
			}
			else if (currentPoint.Y <= (upperPoint.Y - 38))
			{
				// Stops at the first row so the scroll index never goes negative.
				if (dgv.FirstDisplayedScrollingRowIndex > 0)
				{
					dgv.FirstDisplayedScrollingRowIndex = dgv.FirstDisplayedScrollingRowIndex - 1;
				}
			}
		}
		
		void DropRow(object sender, DragEventArgs e)
		{
			DataGridView dgv = (DataGridView)sender;
			
			// The drop event's X and Y are screen coordinates, so they are converted to grid
			// client coordinates before HitTest. A drop outside the rows gives -1 and nothing
			// moves.
			Point clientPoint = dgv.PointToClient(new Point(e.X, e.Y));
			
			dropRowIndex = dgv.HitTest(clientPoint.X, clientPoint.Y).RowIndex;
			
			if (dropRowIndex > -1)
			{
				// The new-row placeholder is neither dropped onto nor moved.
				if (!dgv.Rows[dropRowIndex].IsNewRow && !dgv.Rows[dragRowIndex].IsNewRow)
				{
					if (e.Effect == DragDropEffects.Move)
					{
						DataGridViewRow rowToMove = e.Data.GetData(typeof(DataGridViewRow)) as DataGridViewRow;
						
						// A row that already belongs to a grid cannot be inserted again, so it is
						// removed first. The insert index then counts rows without it: dragging
						// row 1 onto row 3 removes it, the old row 3 slides to index 2, and the
						// insert at 3 puts the moved row just below it.
						dgv.Rows.RemoveAt(dragRowIndex);
						dgv.Rows.Insert(dropRowIndex, rowToMove);
					}
				}
			}
		}
        #endregion
        /// <summary>
        /// Makes a checkbox column behave like a radio group. When the current cell in the given
        /// column has a pending checked value, every row's box in that column is cleared and the
        /// current one is set again, so only the current row stays checked. EditedFormattedValue is
        /// read because the click's new state has not been committed to Value yet. Unchecking a box
        /// leaves the other rows untouched.
        /// </summary>
        private void SelectSingleCheckbox(object sender, System.EventArgs e, int index)
        {
            DataGridView dgv = (DataGridView)sender;
            DataGridViewCell dgvCell = dgv.CurrentCell;
            if (dgvCell.RowIndex >= 0 && dgvCell.ColumnIndex == index)
            {
                DataGridViewCell currentCell = dgv.Rows[dgvCell.RowIndex].Cells[dgvCell.ColumnIndex];
                if (currentCell.EditedFormattedValue != null)
                {
                    if (currentCell.EditedFormattedValue.Equals(true))
                    {
                        //foreach row, set all values in this column to false (besides current)
                        foreach (DataGridViewRow rw in dgv.Rows)
                        {
                            rw.Cells[index].Value = false;
                        }
                        dgv.Rows[dgvCell.RowIndex].Cells[dgvCell.ColumnIndex].Value = true;
                    }
                }
            }
        }
        void ShowGridBuilderPanel(object sender, EventArgs e)
        {
            ShowPanel(BuilderConstants.Panel.GridBuilder);
        }
        void BuildGridClick(object sender, EventArgs e)
        {
            // The pattern matches a whole {{columns}}…{{/columns}} block. Singleline lets the
            // block span lines, and the lazy .+? stops at the nearest closing tag, so several
            // blocks in one template are each expanded separately by ExpandGridColumns. .NET
            // treats a { that does not start a count as a literal brace.
            Regex rx = new Regex(@"\{{columns}}(.+?)\{{/columns}}", RegexOptions.Singleline); 
            string html = rx.Replace(gridTemplateBox.Text, new MatchEvaluator(ExpandGridColumns));

            gridOutputBox.Clear();
            gridOutputBox.Text = html;

            // Hands the result to the page selected in gridBuilderCombo; only a page whose IdText
            // equals the selected value receives it.
            UseOutput(gridBuilderCombo, BuilderConstants.BuilderType.GridBuilder, html);
        }
        void CopyGridOutput(object sender, EventArgs e)
        {
            CopyToClipboard(gridOutputBox);
        }
        void OnGridRowMouseDown(object sender, MouseEventArgs e)
        {
            RecordDragStart(sender, e);
        }
        void OnGridRowDrag(object sender, MouseEventArgs e)
        {
            StartRowDrag(sender, e);
        }
        void OnGridDragDrop(object sender, DragEventArgs e)
        {
            DropRow(sender, e);
        }
        void OnGridDragOver(object sender, DragEventArgs e)
        {
            AutoScrollOnDrag(sender, e);
        }
        /// <summary>
        /// The cell click handlers for the grid and code builders all follow this shape. A click on
        /// a data row (not the header, whose index is -1) makes that cell the extended editor's
        /// target and opens the editor with the cell's text; ApplyExtendedEditor later writes the
        /// edited text back through activeCell.
        /// </summary>
        void OnGridCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex > -1)
            {
                activeCell = ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex];
                AddExtendedCellEditor();
            }
        }
        void OnColumnsCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex > -1)
            {
                activeCell = ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex];
                AddExtendedCellEditor();
            }
        }
        void EditGridTemplateBox(object sender, System.EventArgs e)
        {
            // The same handoff for text boxes: activeTextBox must be set first because
            // OpenTextBoxEditor reads its text from it.
            activeTextBox = gridTemplateBox;
            OpenTextBoxEditor();
        }
        void EditGridOutputBox(object sender, System.EventArgs e)
        {
            activeTextBox = gridOutputBox;
            OpenTextBoxEditor();
        }
        void OnGridBuilderMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ShowRowContextMenu(sender, e);
        }
        void OpenProfilesPanel(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowPanel(BuilderConstants.Panel.Profiles);
        }
        void OnGridCellActivated(object sender, DataGridViewCellEventArgs e)
        {
            ToggleEditors(sender, e);
        }
        #region Grid Builder methods & functions
        /// <summary>
        /// MatchEvaluator for BuildGridClick. It returns a copy of the block for each included row
        /// of gridBuilderGrid, in the grid's current order, so dragging rows reorders the output.
        /// m.ToString() is the whole match including its tags, which is why each copy has the tags
        /// stripped. When no row is included, the block is replaced by an empty string.
        /// </summary>
        public string ExpandGridColumns(Match m)
        {
            int count = 1;
            string iHTML = string.Empty;

            foreach (DataGridViewRow row in gridBuilderGrid.Rows)
            {
                string colHTML = m.ToString();
                string cid = GridCellDataAccess.Data.GetGridCellValue(row.Cells["tbId"]);
                string clabel = GridCellDataAccess.Data.GetGridCellValue(row.Cells["tbLabel"]);
                string gridColumnTypeId = GridCellDataAccess.Data.GetGridCellValue(row.Cells["ddlGridColumn"]);
                #region check if include?
                bool doInclude = true;
                // A row is included unless its checkbox's edited value is false; anything else,
                // including null, keeps it.
                if (row.Cells["cbInclude"].EditedFormattedValue != null)
                {
                    if (row.Cells["cbInclude"].EditedFormattedValue.Equals(false))
                    {
                        doInclude = false;
                    }
                }
                #endregion
                if (doInclude)
                { 
                    // The column template is inserted first, so any {{id}}, {{label}} or {{count}}
                    // it contains is filled by the replacements that follow. A type id with no
                    // matching row in gridColumnTypesGrid, such as the "0" placeholder, inserts an
                    // empty string.
                    string parsedGridColumn = GetGridColumnTemplate(gridColumnTypeId);

                    if (colHTML.Contains("{{grid-column}}"))
                    {
                        colHTML = colHTML.Replace("{{grid-column}}", parsedGridColumn);
                    }
                    if (colHTML.Contains("{{id}}"))
                    {
                        colHTML = colHTML.Replace("{{id}}", cid);
                    }
                    if (colHTML.Contains("{{label}}"))
                    {
                        colHTML = colHTML.Replace("{{label}}", clabel);
                    }
                    if (colHTML.Contains("{{count}}"))
                    {
                        // {{count}} numbers only the included rows, starting at 1. With rows A, B
                        // (excluded) and C, A gets 1 and C gets 2.
                        colHTML = colHTML.Replace("{{count}}", count.ToString());
                    }
                    if (colHTML.Contains("{{columns}}"))
                    {
                        colHTML = colHTML.Replace("{{columns}}", string.Empty);
                    }
                    if (colHTML.Contains("{{/columns}}"))
                    {
                        colHTML = colHTML.Replace("{{/columns}}", string.Empty);
                    }
                    iHTML += colHTML;
                    count++;
                }
            }
            // At this point count is one past the last number used, so three included rows pass 4.
            // This runs once for each expanded block.
            Database.Data.SetSecondsSaved(count, BuilderConstants.SecondsSavedType.GridBuilder);
            return iHTML;
        }
        void InitGridBuilderColumns()
        {
            // Reads the rows that GetGbColumns parses from the joined sourceLines into
            // gridBuilderGrid. The columns are created only while tbId is missing, and
            // LoadGridBuilder makes it missing by clearing them; later calls only reload the rows.
            // The column order (tbId, tbLabel, ddlGridColumn, cbInclude) must match the order of
            // values in Rows.Add below.
            List<Models.GbColumnProperties> columns = GridBuilderHelpers.Helpers.GetGbColumns(string.Join(Environment.NewLine, sourceLines.ToArray()));

            if (gridBuilderGrid.Columns["tbId"] == null)
            {
                DataGridViewTextBoxColumn tbId = new DataGridViewTextBoxColumn()
                                              {
                                                  HeaderText = "ID *",
                                                  Name = "tbId",
                                                  Width = 144
                                              };
                gridBuilderGrid.Columns.Add(tbId);

                DataGridViewTextBoxColumn tbLabel = new DataGridViewTextBoxColumn()
                                              {
                                                  HeaderText = "Label",
                                                  Name = "tbLabel",
                                                  Width = 144
                                              };
                gridBuilderGrid.Columns.Add(tbLabel);

                // A combo cell's value must equal an item's ValueMember, which here is a string
                // id. That is why every value written to this column, both the "0" defaults and
                // the ToString() ids below, is a string.
                DataGridViewComboBoxColumn ddlGridColumn = new DataGridViewComboBoxColumn()
                                              {
                                                  HeaderText = "Grid column *",
                                                  Name = "ddlGridColumn",
                                                  ValueMember = "GridColumnTypeId_s",
                                                  DisplayMember = "Title",
                                                  Width = 144
                                              };

                List<Models.GridColumnType> gridcolumns = ProfileDataAccess.Data.GetGridColumnTypes(ProfileId);

                foreach (Models.GridColumnType typ in gridcolumns)
                {
                    ddlGridColumn.Items.Add(typ);
                    if (typ.IsDefaultField)
                    {
                        // If several types are flagged as default, the last one in the list wins.
                        GridColumnDefaultId = typ.GridColumnTypeId;
                    }
                }

                // Both branches insert a "0" first item, so the "0" given to new rows always
                // matches an item, even when the profile has no grid column types.
                if (gridcolumns.Count > 0)
                {
                    ddlGridColumn.Items.Insert(0, new Models.GridColumnType()
                    {
                        Title = "Select...",
                        GridColumnTypeId_s = "0"
                    });
                }
                else
                {
                    ddlGridColumn.Items.Insert(0, new Models.GridColumnType()
                    {
                        Title = "No grid columns available...",
                        GridColumnTypeId_s = "0"
                    });
                }

                gridBuilderGrid.Columns.Add(ddlGridColumn);

                DataGridViewCheckBoxColumn cbInclude = new DataGridViewCheckBoxColumn()
                                              {
                                                  HeaderText = "Include in results?",
                                                  Name = "cbInclude"
                                              };
                gridBuilderGrid.Columns.Add(cbInclude);
            }
            
            // Clearing first makes the i-th Rows.Add land at Rows[i], which the following lines
            // rely on.
            gridBuilderGrid.Rows.Clear();

            for (int i = 0; i < columns.Count; i++)
            {
                gridBuilderGrid.Rows.Add(columns[i].Id, columns[i].Label, columns[i].GridColumnTypeId.ToString(), columns[i].Include);

                // A parsed column with type 0 takes the default type. If no type is flagged as
                // default, GridColumnDefaultId keeps whatever value it already held.
                if (columns[i].GridColumnTypeId == 0)
                    gridBuilderGrid.Rows[i].Cells["ddlGridColumn"].Value = GridColumnDefaultId.ToString();

                gridBuilderGrid.Rows[i].Cells["cbInclude"].Value = true;

            }
        }
        /// <summary>
        /// Resets the grid builder for the current ProfileId. It clears both grids and both text
        /// boxes, loads the profile's grid template, and rebuilds gridColumnTypesGrid, the lookup
        /// ExpandGridColumns reads through GetGridColumnTemplate. Because templates come from that
        /// grid rather than from the profile, edits in its Template column affect the next build.
        /// Clearing gridBuilderGrid's columns makes the next InitGridBuilderColumns recreate them.
        /// </summary>
        void LoadGridBuilder()
        {
            gridBuilderGrid.Rows.Clear();
            gridBuilderGrid.Columns.Clear();

            gridTemplateBox.Text = string.Empty;

            gridColumnTypesGrid.Rows.Clear();
            gridColumnTypesGrid.Columns.Clear();

            gridOutputBox.Text = string.Empty;

            Models.Profile pData = ProfileDataAccess.Data.GetProfile(ProfileId);

            gridTemplateBox.Text = pData.GridHTML;

            // The hidden first column holds the type ID that GetGridColumnTemplate compares
            // against, and the third holds the template it returns.
            DataGridViewTextBoxColumn tbId = new DataGridViewTextBoxColumn()
            {
                HeaderText = "ID",
                Name = "tbId",
                Visible = false
            };
            gridColumnTypesGrid.Columns.Add(tbId);

            DataGridViewTextBoxColumn tbGridColumn = new DataGridViewTextBoxColumn()
            {
                HeaderText = "Grid column",
                Name = "tbGridColumn",
                ReadOnly = true
            };
            tbGridColumn.DefaultCellStyle.ForeColor = Color.FromArgb(153, 153, 153);
            gridColumnTypesGrid.Columns.Add(tbGridColumn);

            DataGridViewTextBoxColumn tbTemplate = new DataGridViewTextBoxColumn()
            {
                HeaderText = "Template",
                Name = "tbTemplate",
                MinimumWidth = 500
            };
            gridColumnTypesGrid.Columns.Add(tbTemplate);

            List<Models.GridColumnType> gridColumns = ProfileDataAccess.Data.GetGridColumnTypes(ProfileId);

            // When the profile has no types, the grid is hidden and noGridColumnsLink is shown in
            // its place.
            if (gridColumns.Count > 0)
            {
                foreach (Models.GridColumnType col in gridColumns)
                {
                    gridColumnTypesGrid.Rows.Add(col.GridColumnTypeId, col.Title, col.Template);
                }
                gridColumnTypesGrid.Visible = true;
                noGridColumnsLink.Visible = false;
            }
            else
            {
                gridColumnTypesGrid.Visible = false;
                noGridColumnsLink.Visible = true;
            }

            // Reloads the page list in gridBuilderCombo.
            UseOutput(gridBuilderCombo, BuilderConstants.BuilderType.GridBuilder);
        }
        /// <summary>
        /// Searches column 0 for the type id and returns the template in column 2; these indexes
        /// follow the column order LoadGridBuilder creates. The last matching row wins, and no
        /// match gives an empty string.
        /// </summary>
        string GetGridColumnTemplate(string gridColumnTypeId)
        {
            string val = string.Empty;
            foreach (DataGridViewRow row in gridColumnTypesGrid.Rows)
            {
                if (row.Cells[0].Value.ToString() == gridColumnTypeId)
                {
                    val = row.Cells[2].Value.ToString();
                }
            }
            return val;
        }
        #endregion
        void ShowCodeBuilderPanel(object sender, EventArgs e)
        {
            ShowPanel(BuilderConstants.Panel.CodeBuilder);
        }
        void RebuildCodeTemplate(object sender, EventArgs e)
        {
            // {{table}} and {{primary-key}} are replaced across the whole template before the
            // column blocks expand. Those tokens inside a block are therefore repeated with every
            // row, but the get and set templates that ExpandCodeColumns inserts later are not
            // scanned for them.
            string iTemplate = codeTemplateBox.Text;
 		 		
 	        if (iTemplate.Contains("{{table}}"))
 	        {
 	         	iTemplate = iTemplate.Replace("{{table}}", tableNameBox.Text);
 	        }
            if (iTemplate.Contains("{{primary-key}}"))
            {
                // GetPrimaryKeyName takes the last row whose primary-key box is checked, or
                // returns a fixed warning text when none is checked.
                iTemplate = iTemplate.Replace("{{primary-key}}", GetPrimaryKeyName());
            }

            Regex rx = new Regex(@"\{{columns}}(.+?)\{{/columns}}", RegexOptions.Singleline);
            string html = rx.Replace(iTemplate, new MatchEvaluator(ExpandCodeColumns));

            codeOutputBox.Clear();
            codeOutputBox.Text = html;

            UseOutput(codeBuilderCombo, BuilderConstants.BuilderType.CodeBuilder, html);
        }
        void OnCodeRowMouseDown(object sender, MouseEventArgs e)
        {
            RecordDragStart(sender, e);
        }
        void OnCodeRowDrag(object sender, MouseEventArgs e)
        {
            StartRowDrag(sender, e);
        }
        void OnCodeDragDrop(object sender, DragEventArgs e)
        {
            DropRow(sender, e);
        }
        void OnCodeDragOver(object sender, DragEventArgs e)
        {
            AutoScrollOnDrag(sender, e);
        }
        void OnCodeCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex > -1)
            {
                activeCell = ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex];
                AddExtendedCellEditor();
            }
        }
        void OnCodeCellClickAlt(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex > -1)
            {
                activeCell = ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex];
                AddExtendedCellEditor();
            }
        }
        void EditCodeTemplateBox(object sender, System.EventArgs e)
        {
            activeTextBox = codeTemplateBox;
            OpenTextBoxEditor();
        }
        void EditCodeOutputBox(object sender, System.EventArgs e)
        {
            activeTextBox = codeOutputBox;
            OpenTextBoxEditor();
        }
        void OnCodeBuilderMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ShowRowContextMenu(sender, e);
        }
        void OpenCodeProfilesPanel(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowPanel(BuilderConstants.Panel.Profiles);
        }
        void OnCodeCellActivated(object sender, DataGridViewCellEventArgs e)
        {
            ToggleEditors(sender, e);
        }
        void OnCodeCellSelectionChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Columns 4 and 5 are tbGetTemplate and tbSetTemplate in the order LoadCodeBuilder
            // gives formFieldsGrid; the hint appears only for those two.
            if (e.ColumnIndex == 4 || e.ColumnIndex == 5)
                codeHintLabel.Visible = true;
            else
                codeHintLabel.Visible = false;

            ToggleEditors(sender, e);
        }
        void CopyCodeOutput(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CopyToClipboard(codeOutputBox);
        }
        void SelectCodeCheckbox(object sender, EventArgs e)
        {
            // Index 2 is cbIsPrimaryKey in the column order InitCodeBuilderColumns builds, so
            // checking one row's primary-key box clears the others.
            SelectSingleCheckbox(sender, e, 2);
        }
        void SetDefaultCodeRowValues(object sender, DataGridViewRowEventArgs e)
        {
            // "0" selects the placeholder form field that GetFormFieldColumn places first in the
            // combo, and the row starts included.
            e.Row.Cells["ddlFormField"].Value = "0";
            e.Row.Cells["cbInclude"].Value = true;
        }
        #region Code Builder methods & functions
        /// <summary>
        /// The code builder's counterpart of ExpandGridColumns, working over codeBuilderGrid. Each
        /// included row gets a copy of the block with its form field's get and set templates
        /// inserted first, so any {{id}}, {{count}}, {{prefix}} or {{suffix}} inside those
        /// templates is filled as well. Numbering and the count passed to SetSecondsSaved follow
        /// the same rules as in the grid builder.
        /// </summary>
        public string ExpandCodeColumns(Match m)
        {
            int count = 1;
            string iHTML = string.Empty;

            foreach (DataGridViewRow row in codeBuilderGrid.Rows)
            {
                string colHTML = m.ToString();
                string columnId = GridCellDataAccess.Data.GetGridCellValue(row.Cells["tbId"]);
                string formFieldId = GridCellDataAccess.Data.GetGridCellValue(row.Cells["ddlFormField"]);
                // The prefix and suffix are looked up for every row, including rows that are left
                // out below.
                string beforeField = GetFieldPrefix(formFieldId, formFieldsGrid);
                string afterField = GetFieldSuffix(formFieldId, formFieldsGrid);
                #region check if include?
                bool doInclude = true;
                if (row.Cells["cbInclude"].EditedFormattedValue != null)
                {
                    if (row.Cells["cbInclude"].EditedFormattedValue.Equals(false))
                    {
                        doInclude = false;
                    }
                }
                #endregion
                if (doInclude)
                { 
                    string parsedGetTemplate = GetFormFieldGetTemplate(formFieldId);
                    string parsedSetTemplate = GetFormFieldSetTemplate(formFieldId);

                    if (colHTML.Contains("{{get-template}}"))
                    {
                        colHTML = colHTML.Replace("{{get-template}}", parsedGetTemplate);
                    }
                    if (colHTML.Contains("{{set-template}}"))
                    {
                        colHTML = colHTML.Replace("{{set-template}}", parsedSetTemplate);
                    }
                    if (colHTML.Contains("{{id}}"))
                    {
                        colHTML = colHTML.Replace("{{id}}", columnId);
                    }
                    if (colHTML.Contains("{{count}}"))
                    {
                        colHTML = colHTML.Replace("{{count}}", count.ToString());
                    }
                    if (colHTML.Contains("{{prefix}}"))
                    {
                        colHTML = colHTML.Replace("{{prefix}}", beforeField);
                    }
                    if (colHTML.Contains("{{suffix}}"))
                    {
                        colHTML = colHTML.Replace("{{suffix}}", afterField);
                    }
                    if (colHTML.Contains("{{columns}}"))
                    {
                        colHTML = colHTML.Replace("{{columns}}", string.Empty);
                    }
                    if (colHTML.Contains("{{/columns}}"))
                    {
                        colHTML = colHTML.Replace("{{/columns}}", string.Empty);
                    }
                    iHTML += colHTML;
                    count++;
                }
            }
            Database.Data.SetSecondsSaved(count, BuilderConstants.SecondsSavedType.CodeBuilder);
            return iHTML;
        }
        // The form field combo of the form and code builders: this profile's form fields after
        // the placeholder entry "0", noting the profile's default form field.
        DataGridViewComboBoxColumn GetFormFieldColumn()
        {
            // The combo stores string ids, matching the ToString() values InitCodeBuilderColumns
            // writes. The last field flagged as default becomes FormFieldDefaultId.
            DataGridViewComboBoxColumn ddlFormField = new DataGridViewComboBoxColumn()
                                          {
                                              HeaderText = "Form field *",
                                              Name = "ddlFormField",
                                              ValueMember = "FormFieldId_s",
                                              DisplayMember = "Title"
                                          };

            List<Models.FormField> formfields = ProfileDataAccess.Data.GetFormFields(ProfileId);

            foreach (Models.FormField ff in formfields)
            {
                ddlFormField.Items.Add(ff);
                if (ff.IsDefaultField)
                {
                    FormFieldDefaultId = ff.FormFieldId;
                }
            }

            if (formfields.Count > 0)
            {
                ddlFormField.Items.Insert(0, new Models.FormField()
                {
                    Title = "Select...",
                    FormFieldId_s = "0"
                });
            }
            else
            {
                ddlFormField.Items.Insert(0, new Models.FormField()
                {
                    Title = "No form fields available",
                    FormFieldId_s = "0"
                });
            }

            return ddlFormField;
        }
        void InitCodeBuilderColumns()
        {
            // Follows the same pattern as InitGridBuilderColumns, using the rows GetCbColumns
            // parses from sourceLines. The column order (tbId, ddlFormField, cbIsPrimaryKey,
            // cbInclude) matches the value order in Rows.Add and the index 2 that
            // SelectCodeCheckbox uses.
            List<Models.CbColumnProperties> columns = CodeBuilderHelpers.Helpers.GetCbColumns(string.Join(Environment.NewLine, sourceLines.ToArray()));

            if (codeBuilderGrid.Columns["tbId"] == null)
            {
                DataGridViewTextBoxColumn tbId = new DataGridViewTextBoxColumn()
                                              {
                                                  HeaderText = "ID *",
                                                  Name = "tbId"
                                              };
                codeBuilderGrid.Columns.Add(tbId);

                DataGridViewComboBoxColumn ddlFormField = GetFormFieldColumn();
                codeBuilderGrid.Columns.Add(ddlFormField);

                DataGridViewCheckBoxColumn cbIsPrimaryKey = new DataGridViewCheckBoxColumn()
                                              {
                                                  HeaderText = "Primary key column?",
                                                  Name = "cbIsPrimaryKey"
                                              };
                codeBuilderGrid.Columns.Add(cbIsPrimaryKey);

                DataGridViewCheckBoxColumn cbInclude = new DataGridViewCheckBoxColumn()
                                              {
                                                  HeaderText = "Include in results?",
                                                  Name = "cbInclude"
                                              };
                codeBuilderGrid.Columns.Add(cbInclude);
            }

            codeBuilderGrid.Rows.Clear();

            for (int i = 0; i < columns.Count; i++)
            {
                // Primary-key flags are copied from the parsed columns, so more than one row can
                // start checked; GetPrimaryKeyName then uses the last of them.
                codeBuilderGrid.Rows.Add(columns[i].Id, columns[i].FormFieldId.ToString(), columns[i].IsPrimaryKey, columns[i].Include);

                if (columns[i].FormFieldId == 0)
                    codeBuilderGrid.Rows[i].Cells["ddlFormField"].Value = FormFieldDefaultId.ToString();

                codeBuilderGrid.Rows[i].Cells["cbInclude"].Value = true;

            }
        }
        /// <summary>
        /// Resets the code builder for the current ProfileId and rebuilds formFieldsGrid. The get
        /// and set templates are read from that grid during expansion, and the grid is also passed
        /// to the prefix and suffix lookups, so edits in its cells affect the next build. Its
        /// columns are tbId (hidden), tbFormElement, tbPrefix, tbSuffix, tbGetTemplate and
        /// tbSetTemplate, in that order.
        /// </summary>
        void LoadCodeBuilder()
        {
            codeBuilderGrid.Rows.Clear();
            codeBuilderGrid.Columns.Clear();

            tableNameBox.Text = string.Empty;
            codeTemplateBox.Text = string.Empty;

            codeTemplateBox.Text = string.Empty;

            formFieldsGrid.Rows.Clear();
            formFieldsGrid.Columns.Clear();

            codeOutputBox.Text = string.Empty;

            Models.Profile pData = ProfileDataAccess.Data.GetProfile(ProfileId);

            codeTemplateBox.Text = pData.CodeTemplate;

            DataGridViewTextBoxColumn tbId = new DataGridViewTextBoxColumn()
            {
                HeaderText = "ID",
                Name = "tbId",
                Visible = false
            };
            formFieldsGrid.Columns.Add(tbId);

            DataGridViewTextBoxColumn tbFormElement = new DataGridViewTextBoxColumn()
            {
                HeaderText = "Form field",
                Name = "tbFormElement",
                ReadOnly = true,
                MinimumWidth = 130
            };
            tbFormElement.DefaultCellStyle.ForeColor = Color.FromArgb(153, 153, 153);
            formFieldsGrid.Columns.Add(tbFormElement);

            DataGridViewTextBoxColumn tbPrefix = new DataGridViewTextBoxColumn()
            {
                HeaderText = "Prefix",
                Name = "tbPrefix",
                MinimumWidth = 47
            };
            formFieldsGrid.Columns.Add(tbPrefix);

            DataGridViewTextBoxColumn tbSuffix = new DataGridViewTextBoxColumn()
            {
                HeaderText = "Suffix",
                Name = "tbSuffix",
                MinimumWidth = 47
            };
            formFieldsGrid.Columns.Add(tbSuffix);

            DataGridViewTextBoxColumn tbGetTemplate = new DataGridViewTextBoxColumn()
            {
                HeaderText = "Get template",
                Name = "tbGetTemplate",
                MinimumWidth = 220
            };
            formFieldsGrid.Columns.Add(tbGetTemplate);

            DataGridViewTextBoxColumn tbSetTemplate = new DataGridViewTextBoxColumn()
            {
                HeaderText = "Set template",
                Name = "tbSetTemplate",
                MinimumWidth = 220
            };
            formFieldsGrid.Columns.Add(tbSetTemplate);

            List<Models.FormField> formFields = ProfileDataAccess.Data.GetFormFields(ProfileId);

            if (formFields.Count > 0)
            {
                foreach (Models.FormField ff in formFields)
                {
                    formFieldsGrid.Rows.Add(ff.FormFieldId, ff.Title, ff.Prefix, ff.Suffix, ff.GetTemplate, ff.SetTemplate);
                }
                formFieldsGrid.Visible = true;
                noFormFieldsLink.Visible = false;
            }
            else
            {
                formFieldsGrid.Visible = false;
                noFormFieldsLink.Visible = true;
            }

            UseOutput(codeBuilderCombo, BuilderConstants.BuilderType.CodeBuilder);
        }
        /// <summary>
        /// Searches the named tbId column; the last match wins, and no match (for example the "0"
        /// placeholder) gives an empty string. GetFormFieldSetTemplate below works the same way for
        /// the set template.
        /// </summary>
        string GetFormFieldGetTemplate(string formFieldId)
        {
            string val = string.Empty;
            foreach (DataGridViewRow row in formFieldsGrid.Rows)
            {
                if (row.Cells["tbId"].Value.ToString() == formFieldId)
                {
                    val = row.Cells["tbGetTemplate"].Value.ToString();
                }
            }
            return val;
        }
        string GetFormFieldSetTemplate(string formFieldId)
        {
            string val = string.Empty;
            foreach (DataGridViewRow row in formFieldsGrid.Rows)
            {
                if (row.Cells["tbId"].Value.ToString() == formFieldId)
                {
                    val = row.Cells["tbSetTemplate"].Value.ToString();
                }
            }
            return val;
        }
        /// <summary>
        /// Scans every row instead of stopping at the first checked one, so the last checked row
        /// decides the result.
        /// </summary>
        string GetPrimaryKeyName()
        {
            string out_id = "!No primary key found!";
            foreach (DataGridViewRow row in codeBuilderGrid.Rows)
            {
                if (row.Cells["cbIsPrimaryKey"].EditedFormattedValue != null)
                {
                    if (row.Cells["cbIsPrimaryKey"].EditedFormattedValue.Equals(true))
                    {
                        out_id = GridCellDataAccess.Data.GetGridCellValue(row.Cells["tbId"]);
                    }
                }
            }
            return out_id;
        }
        #endregion
        /// <summary>
        /// Closes the overlay. The text goes back to whichever target opened the editor, a grid
        /// cell or a text box, and each target is then cleared so a later apply cannot write to it.
        /// The header saved by OpenTextEditor is restored and the saved titles are emptied. The
        /// read-only page preview does not set a target itself.
        /// </summary>
        void ApplyExtendedEditor(object sender, EventArgs e)
        {
            if (activeCell != null)
            {
                activeCell.Value = extendedEditorBox.Text;
                activeCell = null;
            }
            if (activeTextBox != null)
            {
                activeTextBox.Text = extendedEditorBox.Text;
                activeTextBox = null;
            }
            extendedEditorBox.Clear();
            extendedEditorPanel.Visible = false;
            SetHeader(savedFormTitle, savedEditorTitle, true, false);
            savedFormTitle = string.Empty;
            savedEditorTitle = string.Empty;
        }
        void CopyEditorOutput(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CopyToClipboard(extendedEditorBox);
        }
        #region Extended editor overlay panel methods and functions
        void OpenTextBoxEditor()
        {
            OpenTextEditor(activeTextBox.Text, BuilderConstants.TextEditorType.TextBox);
        }
        void AddExtendedCellEditor()
        {
            OpenTextEditor(GridCellDataAccess.Data.GetGridCellValue(activeCell), BuilderConstants.TextEditorType.CellContent);
        }
        void OpenTextEditor(string text, BuilderConstants.TextEditorType type)
        {
            // Both titles must be saved before SetHeader changes them, because ApplyExtendedEditor
            // restores the header from these fields.
            savedFormTitle = this.Text;
            savedEditorTitle = EditorTitleLabel.Text;
            switch (type)
            {
                case BuilderConstants.TextEditorType.CellContent:
                    SetHeader("Extended editor", "Edit your cell contents below", false, false);
                    break;
                case BuilderConstants.TextEditorType.TextBox:
                    SetHeader("Extended editor", "Edit your content below", false, false);
                    break;
                case BuilderConstants.TextEditorType.ReadOnly:
                    SetHeader("Page preview", "Preview your page output below", false, false);
                    break;
            }
            extendedEditorPanel.Visible = true;
            extendedEditorBox.Text = text;
        }
        #endregion

        void OnExtendedEditorMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ShowRowContextMenu(sender, e);
        }
        void OnFormFieldsMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ShowRowContextMenu(sender, e);
        }
        #region Saving & building pages methods & functions
        // Lists the session's pages in a builder's page combo, after a first item for no page.
        void UseOutput(MetroFramework.Controls.MetroComboBox combo, BuilderConstants.BuilderType type)
        {
            // The leading "0" item gives the combo a "no page" choice. The list is a new copy of
            // pages, so later changes to pages appear in the combo only after this runs again.
            List<Models.Page> items = new List<Models.Page>();
            items.Add(new Models.Page() { Title = "Select a page...", IdText = "0" });
            items.AddRange(pages);
            combo.DisplayMember = "Title";
            combo.ValueMember = "IdText";
            combo.DataSource = items;
        }
        // Keeps a builder's output in the page chosen in its combo.
        void UseOutput(MetroFramework.Controls.MetroComboBox combo, BuilderConstants.BuilderType type, string output)
        {
            // Pages are matched by IdText against the combo's selected value converted to a
            // string. A matching page gets the output in the field for this builder type, plus a
            // notification; when nothing matches, nothing is stored or shown.
            foreach (Models.Page page in pages)
            {
                if (page.IdText == Convert.ToString(combo.SelectedValue))
                {
                    switch (type)
                    {
                        case BuilderConstants.BuilderType.FormBuilder:
                            page.FormResults = output;
                            break;
                        case BuilderConstants.BuilderType.GridBuilder:
                            page.GridResults = output;
                            break;
                        case BuilderConstants.BuilderType.CodeBuilder:
                            page.CodeResults = output;
                            break;
                    }
                    ShowNotification(string.Format("The output has been kept in page {0}", page.Title));
                }
            }
        }
        void CopyToClipboard(MetroFramework.Controls.MetroTextBox box)
        {
            // Clipboard.SetText throws on an empty string, so an empty box is skipped and no
            // notification is shown.
            if (!string.IsNullOrEmpty(box.Text))
            {
                Clipboard.SetText(box.Text);
                ShowNotification("Copied to clipboard");
            }
        }
        void OnPagesMouseDown(object sender, MouseEventArgs e)
        {
            ShowRowContextMenu(sender, e);
        }
        void SavePages(object sender, System.EventArgs e)
        {
            // Saving is refused if any real row has no title; the new-row placeholder is ignored.
            // Otherwise pages is replaced by the list PageSaver returns, and the builder combos
            // show it the next time their Load method runs.
            bool missingTitle = false;

            foreach (DataGridViewRow row in pageGrid.Rows)
            {
                if (!row.IsNewRow && row.Cells["tbTitle"].Value == null)
                {
                    missingTitle = true;
                }
            }

            if (missingTitle)
            {
                ShowMessage("Oops", "Please add a title for your pages", false, true);
            }
            else
            {
                pages = PageSaver.UpdatePages(pages, pageGrid, ProfileId);
                ShowNotification("Pages have been saved for this session");
                ShowPanel(BuilderConstants.Panel.Home);
            }
        }
        void OnPageCellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Column 0 holds the page id. Convert.ToInt32 turns a null cell into 0, and any id of
            // 0 or less counts as unsaved, so both preview (column 5) and build (column 6) require
            // the page to be saved first. Building also needs text in column 3, which is passed to
            // BuildPage as ext; that column is also the one that shows the hint.
            if (e.ColumnIndex == 3)
                pagesHintLabel.Visible = true;
            else
                pagesHintLabel.Visible = false;

            if (e.ColumnIndex == 5 && e.RowIndex > -1)
            {
                int id = Convert.ToInt32(pageGrid.Rows[e.RowIndex].Cells[0].Value);
                if (id > 0)
                {
                    string content = GetPageOutput(id);
                    OpenTextEditor(content, BuilderConstants.TextEditorType.ReadOnly);
                }
                else
                {
                    ShowNotification("Please save this new page first");
                }
            }

            if (e.ColumnIndex == 6 && e.RowIndex > -1)
            {
                int id = Convert.ToInt32(pageGrid.Rows[e.RowIndex].Cells[0].Value);
                if (id > 0)
                {
                    string ext = Convert.ToString(pageGrid.Rows[e.RowIndex].Cells[3].Value);
                    if (!string.IsNullOrEmpty(ext))
                    {
                        BuildPage(id, ext);
                    }
                    else
                    {
                        ShowNotification("Please enter a filename for this page");
                    }
                }
                else
                {
                    ShowNotification("Please save this new page first before building");
                }
            }

            ToggleEditors(sender, e);
        }

        /// <summary>
        /// A double click hands any page cell to the extended editor, in the same way as the
        /// builder grids' click handlers.
        /// </summary>
        void OnPageCellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex > -1)
            {
                activeCell = ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex];
                AddExtendedCellEditor();
            }
        }

        void SetDefaultPageRowValues(object sender, DataGridViewRowEventArgs e)
        {
            // New page rows start with the path "{{root}}/" and the template "0", the same value
            // the builder combos use for their first entry.
            e.Row.Cells["tbPath"].Value = "{{root}}/";
            e.Row.Cells["ddlPageTemplate"].Value = "0"; // id
        }
        #endregion
    }

}
