/*
 * A WinForms user control that lists a queue of directory items in a data-bound grid and lets the
 * user add, remove, reorder, sort and copy them. The grid's rows come from a
 * ProcessableItemCollection: the Items setter swaps in a list, BindItems rebuilds the columns from
 * it, and UpdateLabels then renames, hides and sizes those columns and refreshes the button and
 * count text. Directories arrive through the folder dialog, the Add buttons or file drops, and all
 * of them pass through AddDirectories, which raises WaitStarted before the work and WaitFinished
 * after it. A one-second timer repaints the grid so that CellFormatting can recolor rows as item
 * statuses change. Moves, removals and copies work from the Position and Name cell values read
 * from the selected rows.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GarvoVo.DaVinci;
using GarvoVo.Utility;

#region Namespace: GarvoVo.DaVinci.GUI

namespace GarvoVo.DaVinci.GUI
{
    /// <summary>
    /// User control wrapping a DataGridView bound to a ProcessableItemCollection, with a side panel
    /// of queue buttons and a bottom panel holding the item count and the recursive-drop checkbox.
    /// </summary>
    public class ProcessableItemQueueGrid : UserControl
    {
        /// <summary>
        /// Raised by AddDirectories before it starts adding directories, so a host can show a busy
        /// state.
        /// </summary>
        public event EventHandler WaitStarted;

        /// <summary>
        /// Raised by AddDirectories from its finally block, so it follows WaitStarted even when
        /// adding fails.
        /// </summary>
        public event EventHandler WaitFinished;

        #region Variables

        /// <summary>
        /// Repaint period of the update timer in milliseconds; 1000 gives one grid refresh per
        /// second.
        /// </summary>
        protected const int _UpdateTimerInterval = 1000;
        protected string _ItemTypeNameSingular;
        protected string _ItemTypeNamePlural;
        /// <summary>
        /// Decides whether dropped paths are expanded to their subdirectories; kept in step with
        /// chkAddRecursively through the AddItemsRecursively property.
        /// </summary>
        protected bool _AddItemsRecursively;
        /// <summary>
        /// Folder the add dialog opens in; the empty string means no folder has been chosen yet,
        /// and the dialog then uses its default location.
        /// </summary>
        protected string _LastUsedDirectory;
        protected ProcessableItemCollection _Items;
        protected System.Windows.Forms.Timer _UpdateTimer;
        protected string _SortColumnName;
        protected ListSortDirection _SortColumnDirection;
        /// <summary>
        /// The one handler installed through SetWaitStartedHandler, kept so it can be unsubscribed
        /// when it is replaced or when the control is disposed.
        /// </summary>
        protected EventHandler _WaitStartedHandler;
        /// <summary>
        /// The one handler installed through SetWaitFinishedHandler, kept for the same reason as
        /// the WaitStarted handler.
        /// </summary>
        protected EventHandler _WaitFinishedHandler;
        private System.Windows.Forms.DataGridView dgQueue;
        private System.Windows.Forms.Panel pnlControls1;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn colInformation;
        private System.Windows.Forms.Panel pnlControls2;
        private System.Windows.Forms.CheckBox chkAddRecursively;
        private System.Windows.Forms.Button btnRemoveCompleted;
        private System.Windows.Forms.Button btnRemoveSelected;
        private System.Windows.Forms.Button btnAddRecursively;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Label lblItemCount;
        private Button btnMoveDown;
        private Button btnMoveUp;
        #endregion Variables

        #region Properties

        public string ItemTypeNameSingular
        {
            get { return _ItemTypeNameSingular; }
            // Changing the name rewrites the column header, the button captions and the item count
            // at once; the context menu text is built only once in the constructor and keeps the
            // old name.
            set
            {
                _ItemTypeNameSingular = value;
                UpdateLabels();
            }
        }

        public string ItemTypeNamePlural
        {
            get { return _ItemTypeNamePlural; }
            // Feeds the plural captions of the remove buttons, the checkbox and the item count
            // label through UpdateLabels.
            set
            {
                _ItemTypeNamePlural = value;
                UpdateLabels();
            }
        }

        public bool AddItemsRecursively
        {
            get { return _AddItemsRecursively; }
            set
            {
                _AddItemsRecursively = value;
                // Setting Checked to the value it already has does not raise CheckedChanged, so
                // the round trip through chkAddRecursively_CheckedChanged ends after a single pass
                // instead of looping.
                chkAddRecursively.Checked = value;
            }
        }

        public ProcessableItemCollection Items
        {
            get { return _Items; }
            // Order matters: the old list's ListChanged handler is removed before the field is
            // replaced, the new list is bound, and ForceQueueUpdate then re-applies the grid's
            // sort to the fresh rows.
            set
            {
                if (_Items != null)
                {
                    _Items.ListChanged -= new ListChangedEventHandler(Items_ListChanged);
                }
                _Items = value;
                BindItems();
                ForceQueueUpdate();
            }
        }

        /// <summary>
        /// Shows or hides the whole bottom panel, which also holds the item count label, not only
        /// the checkbox.
        /// </summary>
        public bool ShowAddRecursivelyCheckbox
        {
            get { return pnlControls2.Visible; }
            set { pnlControls2.Visible = value; }
        }

        /// <summary>
        /// Shows or hides the whole side panel of buttons, including Move Up and Move Down.
        /// </summary>
        public bool ShowControlButtons
        {
            get { return pnlControls1.Visible; }
            set { pnlControls1.Visible = value; }
        }

        public bool EnableButtonAddItem
        {
            get { return btnAdd.Enabled; }
            set { btnAdd.Enabled = value; }
        }

        public bool EnableButtonAddItemsRecursively
        {
            get { return btnAddRecursively.Enabled; }
            set { btnAddRecursively.Enabled = value; }
        }

        public bool EnableButtonRemoveSelected
        {
            get { return btnRemoveSelected.Enabled; }
            set { btnRemoveSelected.Enabled = value; }
        }

        public bool EnableButtonRemoveCompleted
        {
            get { return btnRemoveCompleted.Enabled; }
            set { btnRemoveCompleted.Enabled = value; }
        }

        /// <summary>
        /// Drop handling only runs when this is true; dgQueue_DragEnter then accepts file drops and
        /// dgQueue_DragDrop adds them.
        /// </summary>
        public bool EnableDragAndDrop
        {
            get { return dgQueue.AllowDrop; }
            set { dgQueue.AllowDrop = value; }
        }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Defaults the item labels to "Directory" and "Directories".
        /// </summary>
        public ProcessableItemQueueGrid() : this("Directory", "Directories") { }

        public ProcessableItemQueueGrid(string itemTypeNameSingular, string itemTypeNamePlural)
        {
            // The designer controls must exist before anything below touches dgQueue, the panels
            // or the buttons.
            InitializeComponent();
            _LastUsedDirectory = "";
            
            // form controls
            dgQueue.Dock = DockStyle.Fill;
            // Row coloring is attached in code rather than in the designer, so it applies to every
            // grid this control creates.
            dgQueue.CellFormatting += new DataGridViewCellFormattingEventHandler(QueueGrid_CellFormatting);

            // non-display properties and variables
            _ItemTypeNameSingular = itemTypeNameSingular;
            // The fields are assigned directly, not through the properties, because the property
            // setters call UpdateLabels, which reads Items.Count while Items is still null; the
            // names must be set before the Items assignment below, whose binding step writes them
            // into the labels.
            _ItemTypeNamePlural = itemTypeNamePlural;
            // Assigning through the property binds the empty list, creates the grid columns and
            // sets the initial Position sort.
            Items = new ProcessableItemCollection();
            // The menu captions are fixed here from the current singular name.
            BuildContextMenus();

            // create and start the update timer
            _UpdateTimer = new System.Windows.Forms.Timer();
            _UpdateTimer.Interval = _UpdateTimerInterval;
            _UpdateTimer.Tick += new EventHandler(_UpdateTimer_Tick);
            // A Windows Forms timer ticks on the UI thread, so its handler can touch the grid
            // directly.
            _UpdateTimer.Enabled = true;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Replaces the handler installed by an earlier call, so at most one handler is registered
        /// through this method; handlers added to WaitStarted directly are left alone.
        /// </summary>
        public void SetWaitStartedHandler(EventHandler newHandler)
        {
            RemoveWaitStartedHandler();
            _WaitStartedHandler = newHandler;
            WaitStarted += _WaitStartedHandler;
        }

        /// <summary>
        /// Same replace-then-subscribe scheme as SetWaitStartedHandler, applied to WaitFinished.
        /// </summary>
        public void SetWaitFinishedHandler(EventHandler newHandler)
        {
            RemoveWaitFinishedHandler();
            _WaitFinishedHandler = newHandler;
            WaitFinished += _WaitFinishedHandler;
        }

        /// <summary>
        /// Does nothing when no handler was installed through SetWaitStartedHandler; otherwise it
        /// unsubscribes that handler and forgets it.
        /// </summary>
        protected void RemoveWaitStartedHandler()
        {
            if (_WaitStartedHandler != null)
            {
                WaitStarted -= _WaitStartedHandler;
                _WaitStartedHandler = null;
            }
        }

        protected void RemoveWaitFinishedHandler()
        {
            if (_WaitFinishedHandler != null)
            {
                WaitFinished -= _WaitFinishedHandler;
                _WaitFinishedHandler = null;
            }
        }

        /// <summary>
        /// The event field is null when nothing is subscribed, so it is checked before it is
        /// raised.
        /// </summary>
        protected void TriggerWaitStarted()
        {
            if (WaitStarted != null)
            {
                WaitStarted(this, new EventArgs());
            }
        }

        /// <summary>
        /// The null check covers the case where no handler is subscribed.
        /// </summary>
        protected void TriggerWaitFinished()
        {
            if (WaitFinished != null)
            {
                WaitFinished(this, new EventArgs());
            }
        }

        /// <summary>
        /// Binds the list of queued items as the data source for the DataGrid.  This method must be called when the target directory list changes.  The DataGrid will not track changes to the queue if the BindItems() method is not called each time the target directory list changes. 
        /// </summary>
        protected void BindItems()
        {
            // clear the column list - this will be
            // re-bound to the actual list of items
            // bound by the DataGrid's DataSource property
            dgQueue.Columns.Clear();

            // The Items setter calls this method and detaches the old list first; the grid's
            // handler is detached before it is attached, so each handler is subscribed once.
            dgQueue.DataSource = Items;
            dgQueue.DataBindings.CollectionChanged -= new CollectionChangeEventHandler(DataBindings_CollectionChanged);
            dgQueue.DataBindings.CollectionChanged += new CollectionChangeEventHandler(DataBindings_CollectionChanged);
            Items.ListChanged += new ListChangedEventHandler(Items_ListChanged);
            // Runs after the data source is set, so the columns generated for the new list receive
            // their headers and widths.
            InitializeQueue();
        }

        private void _UpdateTimer_Tick(object sender, System.EventArgs e)
        {
            // The periodic repaint raises CellFormatting again, so status colors follow status
            // changes even when the list raises no change event.
            dgQueue.Refresh();
        }

        /// <summary>
        /// Re-applies the grid's current sort column and direction after the data changes. When the
        /// grid has never been sorted, it falls back to Position ascending; SetSortColumn ignores
        /// the call when that column is absent.
        /// </summary>
        public void ForceQueueUpdate()
        {
            if (dgQueue.SortedColumn != null)
            {
                if (dgQueue.SortOrder == SortOrder.Descending)
                {
                    SetSortColumn(dgQueue.SortedColumn.Name, ListSortDirection.Descending);
                }
                else
                {
                    SetSortColumn(dgQueue.SortedColumn.Name, ListSortDirection.Ascending);
                }
            }
            else
            {
                SetSortColumn("Position", System.ComponentModel.ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// Every column check is guarded because the columns are generated from the bound list and
        /// may be missing, for example before anything is bound. SuccessCount and FailureCount are
        /// hidden, Position is headed "#", and Name takes the singular item name; the buttons, the
        /// checkbox, the count and the column widths are then refreshed.
        /// </summary>
        protected void UpdateLabels()
        {
            // update column heading text
            if (dgQueue.Columns.Contains("SuccessCount"))
            {
                dgQueue.Columns["SuccessCount"].Visible = false;
            }
            if (dgQueue.Columns.Contains("FailureCount"))
            {
                dgQueue.Columns["FailureCount"].Visible = false;
            }
            if (dgQueue.Columns.Contains("Position"))
            {
                dgQueue.Columns["Position"].HeaderText = "#";
            }
            if (dgQueue.Columns.Contains("Name"))
            {
                dgQueue.Columns["Name"].HeaderText = ItemTypeNameSingular;
            }

            // update button text
            this.btnAdd.Text = "Add " + ItemTypeNameSingular;
            this.btnAddRecursively.Text = "Add Recursively";
            this.btnRemoveSelected.Text = "Remove Selected " + ItemTypeNamePlural;
            this.btnRemoveCompleted.Text = "Remove Completed " + ItemTypeNamePlural;
            this.chkAddRecursively.Text = "Add " + ItemTypeNamePlural + " Recursively When Dropped Onto The Queue";

            UpdateItemCountLabel();
            UpdateColumnWidths();
        }

        /// <summary>
        /// Picks singular or plural by count: 1 gives "1 Directory", while 0 or 3 give "0
        /// Directories" or "3 Directories" with the default names.
        /// </summary>
        protected void UpdateItemCountLabel()
        {
            if (Items.Count == 1)
            {
                lblItemCount.Text = "1 " + ItemTypeNameSingular;
            }
            else
            {
                lblItemCount.Text = Items.Count.ToString() + " " + ItemTypeNamePlural;
            }
        }

        /// <summary>
        /// Position, Status and Information shrink to fit their widest cell, while the remaining
        /// columns keep the grid's Fill mode and share the leftover width.
        /// </summary>
        protected void UpdateColumnWidths()
        {
            // size the columns so that they just fit their longest contents
            if (dgQueue.Columns.Contains("Position"))
            {
                dgQueue.Columns["Position"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }
            if (dgQueue.Columns.Contains("Status"))
            {
                dgQueue.Columns["Status"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }
            if (dgQueue.Columns.Contains("Information"))
            {
                dgQueue.Columns["Information"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }
        }

        /// <summary>
        /// Colors a whole row by its item's status. Error and Failed rows are dark red and bold,
        /// Finished rows are dark green and regular, Processing rows are bold in the normal text
        /// color, and Queued and other statuses are regular in the normal text color. The row index
        /// is used directly as an index into Items.
        /// </summary>
        protected void QueueGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Skips rows whose index is not inside Items, so the indexer below is never called
            // past the end of the list.
            if (e.RowIndex < Items.Count)
            {
                Color color = SystemColors.ControlText;
                bool highlight = false;
                switch (Items[e.RowIndex].Status)
                {
                    case ProcessableItemStatus.Processing:
                        highlight = true;
                        break;
                    case ProcessableItemStatus.Queued:
                        break;
                    case ProcessableItemStatus.Error:
                        highlight = true;
                        color = Color.FromArgb(92,0,0);
                        break;
                    case ProcessableItemStatus.Finished:
                        color = Color.FromArgb(0,92,0);
                        break;
                    case ProcessableItemStatus.Failed:
                        highlight = true;
                        color = Color.FromArgb(92,0,0);
                        break;
                    default:
                        break;
                }
                // Every cell in the row gets the same style, so a row is colored uniformly
                // whichever cell triggered the formatting.
                for (int jj = 0; jj < dgQueue.Rows[e.RowIndex].Cells.Count; jj++)
                {
                    dgQueue.Rows[e.RowIndex].Cells[jj].Style.ForeColor = color;
                    Font font = SystemFonts.DefaultFont;
                    if (highlight)
                    {
                        dgQueue.Rows[e.RowIndex].Cells[jj].Style.Font = new Font(font, FontStyle.Bold);
                    }
                    else
                    {
                        dgQueue.Rows[e.RowIndex].Cells[jj].Style.Font = new Font(font, FontStyle.Regular);
                    }
                }
            }
        }

        protected void BuildContextMenus()
        {
            // Right-click menu on the control: copy the selected names, copy the selected
            // information, or copy every cell of every row.
            ContextMenu c = new ContextMenu();
            c.MenuItems.Add("Copy Selected " + _ItemTypeNameSingular + " To Clipboard", new EventHandler(ContextMenuCopyName_Click));
            c.MenuItems.Add("Copy Selected Information To Clipboard", new EventHandler(ContextMenuCopyInformation_Click));
            c.MenuItems.Add("Copy All Data To Clipboard", new EventHandler(ContextMenuCopyAllData_Click));
            this.ContextMenu = c;
        }

        /// <summary>
        /// A value with which to sort the items in the queue
        /// </summary>
        public enum SortColumn : int {
            /// <summary>
            /// Sorts the queued items by their position in the list
            /// </summary>
            Position = 0,

            /// <summary>
            /// Sorts the queued items by their names
            /// </summary>
            Name = 1,

            /// <summary>
            /// Sorts the queued items by their status
            /// </summary>
            Status = 2,

            /// <summary>
            /// Sorts the queued items by their information text
            /// </summary>
            Information = 3,
        }

        /// <summary>
        /// Public entry point; SortByFunction handles calls made off the UI thread.
        /// </summary>
        public void SortBy(SortColumn column)
        {
            SortByFunction(column);
        }

        private delegate void SortByCallback(SortColumn column);

        /// <summary>
        /// When called from a background thread, Invoke re-runs this method on the control's thread
        /// and blocks until the sort is done. Every SortColumn value sorts its column ascending;
        /// any other value is ignored.
        /// </summary>
        protected void SortByFunction(SortColumn column)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SortByCallback(SortByFunction), new object[] { column });
            }
            else
            {
                switch (column)
                {
                    case SortColumn.Position:
                        SetSortColumn("Position", ListSortDirection.Ascending);
                        break;
                    case SortColumn.Name:
                        SetSortColumn("Name", ListSortDirection.Ascending);
                        break;
                    case SortColumn.Status:
                        SetSortColumn("Status", ListSortDirection.Ascending);
                        break;
                    case SortColumn.Information:
                        SetSortColumn("Information", ListSortDirection.Ascending);
                        break;
                    default:
                        // do nothing
                        break;
                }
            }
        }

        /// <summary>
        /// Initializes the display of the queued item list.
        /// </summary>
        protected void InitializeQueue()
        {
            // the queue datagrid is bound to a list of ProcessableItem objects.  When an item in the queue is skipped override, its Status
            // proeprty changes, which then causes the Status column in the DataGrid to change.  The OnPropertyChanged option ensures that the
            // value listed in the Status column is synchronized with the Status property of the actual object.  
            // http://msdn2.microsoft.com/en-us/library/system.windows.forms.datasourceupdatemode.aspx
            dgQueue.DataBindings.DefaultDataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            // Run again after every binding or bulk add so that newly generated columns pick up
            // their headers, their visibility and their widths.
            UpdateLabels();
        }

        /// <summary>
        /// Sorts a specified column into a given direction
        /// </summary>
        /// <param name="columnName">The name of the column to sort.  Note that the DaVinci Symphony queue grid must contain an item in its <see cref="Columns"/> collection who's Name property matches <code>columnName</code>.  That value is case-sensitive.</param>
        /// <param name="direction">The direction in which to sort the specified column.  Valid values are either <code>ListSortDirection.Ascending</code> or <code>ListSortDirection.Descending</code>.</param>
        protected void SetSortColumn(string columnName, System.ComponentModel.ListSortDirection direction)
        {
            if (dgQueue.Columns.Contains(columnName))
            {
                try
                {
                    dgQueue.Sort(
                        dgQueue.Columns[columnName],
                        direction);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Clipboard.SetText rejects an empty string, so nothing is copied when no rows are
        /// selected or all the names are blank.
        /// </summary>
        public void CopyCurrentNameToClipboard()
        {
            string value = GetSelectedValues("Name");
            if (value.Trim() != "")
            {
                Clipboard.SetText(value);
            }
        }

        /// <summary>
        /// Copies the selected rows' Information values, one per line; a blank result is skipped
        /// for the same clipboard reason.
        /// </summary>
        public void CopyCurrentInformationToClipboard()
        {
            string value = GetSelectedValues("Information");
            if (value.Trim() != "")
            {
                Clipboard.SetText(value);
            }
        }

        /// <summary>
        /// Copies every grid row as tab-separated cells with one row per line, including hidden
        /// columns, since GetAllValues walks all cells.
        /// </summary>
        public void CopyAllInformationToClipboard()
        {
            string value = GetAllValues();
            if (value.Trim() != "")
            {
                Clipboard.SetText(value);
            }
        }

        /// <summary>
        /// The names are read into an array before anything is removed, so deleting rows does not
        /// disturb the loop. Each item is found through the collection's name indexer, so the
        /// removal depends on the Name cell matching that indexer's key.
        /// </summary>
        public void RemoveSelectedItems()
        {
            foreach (string name in GetSelectedValuesArray("Name"))
            {
                // removing the item from the bound list sends ItemDeleted, which removes its row from the grid
                ((System.Collections.IList)Items).Remove(Items[name]);
            }
            UpdateLabels();
        }

        /// <summary>
        /// Removes only items whose status is Finished; Failed and Error items stay in the queue.
        /// </summary>
        public void RemoveCompletedItems()
        {
            for (int counter = 0; counter < Items.Count; counter++)
            {
                if (Items[counter].Status == ProcessableItemStatus.Finished)
                {
                    // this causes the Rows.CollectionChanged event to fire, which triggers an update of the upper queue's labels
                    Items.RemoveAt(counter);
                    // Steps back because RemoveAt shifts the next item into this index. With
                    // Finished items at 0 and 1: removing index 0 sets counter to -1, the loop
                    // raises it to 0, and the former index 1 is then checked.
                    counter--;
                }
            }
            UpdateLabels();
        }

        /// <summary>
        /// Moves each selected item one position toward the top, stepping through the selection
        /// from the smallest position so that a selected block moves together. The code treats
        /// positions as running from 1 to Items.Count.
        /// </summary>
        public void MoveSelectedItemsUp()
        {
            // get the list of selected item positions FIRST, otherwise the item positions will change during processing and produce incorrect and unexpected results
            string[] selectedPositionArray = GetSelectedValuesArray("Position");
            // Compares the positions as numbers: an ordinal string sort would put "10" before "9".
            System.Array.Sort(selectedPositionArray, (x, y) => int.Parse(x).CompareTo(int.Parse(y)));
            string[] selectedNamesArray = GetSelectedValuesArray("Name");
            int[] newPositionArray = new int[selectedPositionArray.Length]; // this array will hold the new position of the selected items
            for (int counter = 0; counter < selectedPositionArray.Length; counter++)
            {
                int currentPosition = int.Parse(selectedPositionArray[counter]);
                newPositionArray[counter] = currentPosition;
                // Position 1 is the top, so an item already there stays in place.
                if (currentPosition > 1)
                {
                    int previousIndex = Items.IndexOf(currentPosition - 1);
                    if (previousIndex >= 0)
                    {
                        // check to see if this item is selected
                        if (ItemIsSelected(selectedNamesArray, Items[previousIndex].Name) == false)
                        {
                            Items.Swap(currentPosition, currentPosition - 1);
                            newPositionArray[counter] = currentPosition - 1;
                        }
                    }
                }
            }
            // Re-sorts the grid and restores the selection by name, since the selected rows have
            // moved.
            RefreshAfterMove(selectedNamesArray);
            UpdateLabels();
        }

        /// <summary>
        /// Mirror of MoveSelectedItemsUp that steps from the largest selected position downward.
        /// Items already at position Items.Count, or with a selected item just below them, do not
        /// move.
        /// </summary>
        public void MoveSelectedItemsDown()
        {
            // get the list of selected item positions FIRST, otherwise the item positions will change during processing and produce incorrect and unexpected results
            string[] selectedPositionArray = GetSelectedValuesArray("Position");
            System.Array.Sort(selectedPositionArray, (x, y) => int.Parse(x).CompareTo(int.Parse(y)));
            string[] selectedNamesArray = GetSelectedValuesArray("Name");
            int[] newPositionArray = new int[selectedPositionArray.Length]; // this array will hold the new position of the selected items
            // Walks the sorted positions from the end so that the lowest selected item moves first
            // and makes room for the ones above it.
            for (int counter = selectedPositionArray.Length - 1; counter >= 0; counter--)
            {
                int currentPosition = int.Parse(selectedPositionArray[counter]);
                newPositionArray[counter] = currentPosition;
                if (currentPosition < Items.Count)
                {
                    int nextIndex = Items.IndexOf(currentPosition + 1);
                    if (nextIndex >= 0)
                    {
                        // check to see if this item is selected
                        if (ItemIsSelected(selectedNamesArray, Items[nextIndex].Name) == false)
                        {
                            Items.Swap(currentPosition, currentPosition + 1);
                            newPositionArray[counter] = currentPosition + 1;
                        }
                    }
                }
            }
            RefreshAfterMove(selectedNamesArray);
            UpdateLabels();
        }

        /// <summary>
        /// Linear search by exact, case-sensitive string equality; an empty selection always gives
        /// false.
        /// </summary>
        protected bool ItemIsSelected(string[] selectedNames, string name)
        {
            foreach (string currentSelectedName in selectedNames)
            {
                if (currentSelectedName == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Brings the grid back into Position order after a move and reselects the moved items by
        /// name. Every row whose Name equals a selected name is reselected, so duplicate names
        /// would all end up selected. Nothing happens unless both the Position and Name columns
        /// exist.
        /// </summary>
        protected void RefreshAfterMove(string[] selectedNames)
        {
            dgQueue.Refresh();
            if (dgQueue.Columns.Contains("Position") && dgQueue.Columns.Contains("Name"))
            {
                dgQueue.Sort(dgQueue.Columns["Position"], ListSortDirection.Ascending);

                // unselect all rows
                for (int c = 0; c < dgQueue.Rows.Count; c++)
                {
                    // Clears the old selection first, because after sorting the previously
                    // selected row indexes point at different items.
                    dgQueue.Rows[c].Selected = false;
                }

                // reselect appropriate rows
                for (int n = 0; n < selectedNames.Length; n++)
                {
                    for (int c = 0; c < dgQueue.Rows.Count; c++)
                    {
                        if (dgQueue.Rows[c].Cells["Name"].Value.ToString() == selectedNames[n].ToString())
                        {
                            dgQueue.Rows[c].Selected = true;
                        }
                    }
                }

                // reset sort
                dgQueue.Sort(dgQueue.Columns["Position"], ListSortDirection.Ascending);
            }
            dgQueue.Refresh();
        }

        protected void ContextMenuCopyName_Click(object sender, EventArgs e)
        {
            CopyCurrentNameToClipboard();
        }

        protected void ContextMenuCopyInformation_Click(object sender, EventArgs e)
        {
            CopyCurrentInformationToClipboard();
        }

        protected void ContextMenuCopyAllData_Click(object sender, EventArgs e)
        {
            CopyAllInformationToClipboard();
        }
        

        #region Event Handling

        private void btnAdd_Click(object sender, EventArgs e)
        {
            DisplayAddDirectoryDialogue(false);
        }

        private void btnAddRecursively_Click(object sender, EventArgs e)
        {
            DisplayAddDirectoryDialogue(true);
        }

        private void btnRemoveSelected_Click(object sender, EventArgs e)
        {
            RemoveSelectedItems();
        }

        private void btnRemoveCompleted_Click(object sender, EventArgs e)
        {
            RemoveCompletedItems();
        }

        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            MoveSelectedItemsUp();
        }

        private void btnMoveDown_Click(object sender, EventArgs e)  
        {
            MoveSelectedItemsDown();
        }

        #endregion Event Handling

        #region Helper Methods

        /// <summary>
        /// Joins one column's values from the selected rows with line breaks and no trailing break:
        /// values "A" and "B" give "A", a newline, then "B". An empty selection gives an empty
        /// string.
        /// </summary>
        protected string GetSelectedValues(string columnName)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // go through each *row* and then all the *cells* in the row, non-row-major order
            // will not produce the desired output
            string[] values = GetSelectedValuesArray(columnName);
            for (int counter = 0; counter < values.Length; counter++)
            {
                sb.Append(values[counter]);
                if (counter < values.Length - 1)
                {
                    sb.Append(Environment.NewLine);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns one string per selected row, in the order of the grid's SelectedRows collection.
        /// Throws when columnName is not a grid column.
        /// </summary>
        protected string[] GetSelectedValuesArray(string columnName)
        {
            string[] returnvalue = new string[dgQueue.SelectedRows.Count];
            for (int currentRow = 0; currentRow < dgQueue.SelectedRows.Count; currentRow++)
            {
                returnvalue[currentRow] = dgQueue.SelectedRows[currentRow].Cells[columnName].Value.ToString();
            }
            return returnvalue;
        }

        /// <summary>
        /// Builds a tab-separated line per selected row holding all its cells, with the lines
        /// separated by line breaks.
        /// </summary>
        protected string GetSelectedValues()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // go through each *row* and then all the *cells* in the row, non-row-major order
            // will not produce the desired output
            for (int row = 0; row < dgQueue.SelectedRows.Count; row++)
            {
                for (int cell = 0; cell < dgQueue.SelectedRows[row].Cells.Count; cell++)
                {
                    sb.Append(dgQueue.SelectedRows[row].Cells[cell].Value.ToString());
                    if (cell < dgQueue.SelectedRows[row].Cells.Count - 1)
                    {
                        sb.Append("\t");
                    }
                }
                if (row < dgQueue.SelectedRows.Count - 1)
                {
                    sb.Append(Environment.NewLine);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same layout as the overload above but over every grid row, selected or not; an empty
        /// grid gives an empty string.
        /// </summary>
        protected string GetAllValues()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // go through each *row* and then all the *cells* in the row, non-row-major order
            // will not produce the desired output
            for (int row = 0; row < dgQueue.Rows.Count; row++)
            {
                for (int cell = 0; cell < dgQueue.Rows[row].Cells.Count; cell++)
                {
                    sb.Append(dgQueue.Rows[row].Cells[cell].Value.ToString());
                    if (cell < dgQueue.Rows[row].Cells.Count - 1)
                    {
                        sb.Append("\t");
                    }
                }
                if (row < dgQueue.Rows.Count - 1)
                {
                    sb.Append(Environment.NewLine);
                }
            }
            return sb.ToString();
        }
        #endregion Helper Methods

        private void dgQueue_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops are accepted. Other data leaves the effect at None, so the cursor
            // shows a drop is not allowed and DragDrop does not fire.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
        }

        private void dgQueue_DragDrop(object sender, DragEventArgs e)
        {
            // A file drop gives an array of full paths; files and other paths that are not
            // directories are filtered out later by AddDirectories.
            string[] appPath = (string[])e.Data.GetData(DataFormats.FileDrop);
            // Whether dropped folders are expanded follows the checkbox, not the button that was
            // used.
            AddDirectories(appPath, AddItemsRecursively);
        }

        public void DisplayAddDirectoryDialogue(bool addRecursively)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            // get the parent directory of the most recently selected item - so the user can always add a directory from the most current dialog box location
            if (_LastUsedDirectory != "")
            {
                if (Directory.Exists(_LastUsedDirectory))
                {
                    dlg.SelectedPath = _LastUsedDirectory;
                }
            }
            dlg.Description = "Select a " + ItemTypeNameSingular + " to add to the queue";
            DialogResult userChoice = dlg.ShowDialog();
            // Cancelling, or an OK with a blank path, leaves the queue and the remembered folder
            // unchanged.
            if (userChoice == DialogResult.OK && dlg.SelectedPath.Trim() != "")
            {
                _LastUsedDirectory = dlg.SelectedPath;
                AddDirectories(new string[] { dlg.SelectedPath }, addRecursively);
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Adds each path that exists as a directory and is not already in Items, as a Queued item
        /// with empty information, so repeated or duplicate paths are added only once. With
        /// addRecursively the input list is first replaced by the expanded list. Any failure is
        /// rethrown wrapped in a new exception.
        /// </summary>
        public void AddDirectories(string[] directories, bool addRecursively)
        {
            // WaitStarted and WaitFinished are both raised on the calling thread, in that order.
            TriggerWaitStarted();
            try
            {
                if (addRecursively)
                {
                    directories = GetRecursiveDirectoryList(directories);
                }
                foreach (string currentDirectory in directories)
                {
                    if (Directory.Exists(currentDirectory))
                    {
                        if (!Items.Contains(currentDirectory))
                        {
                            Items.Add(new ProcessableItem(currentDirectory, ProcessableItemStatus.Queued, ""));
                        }
                    }
                }
                // Refreshes the headers, the widths and the count once after the whole batch, not
                // once per directory.
                InitializeQueue();
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred adding the selected directories.", ex);
            }
            finally
            {
                TriggerWaitFinished();
            }
        }

        /// <summary>
        /// Delegates the tree walk to DirectoryLister, which returns the directories and an array
        /// of error messages. Any errors produce a single warning box that shows only their count,
        /// and the list that was gathered is still returned.
        /// </summary>
        protected string[] GetRecursiveDirectoryList(string[] baseDirectories)
        {
            GarvoVo.Utility.DirectoryLister dirList = new GarvoVo.Utility.DirectoryLister();
            string[] errors = new string[0];
            string[] newList = dirList.GetRecursiveDirectoryList(baseDirectories, out errors);
            if (errors.Length > 0)
            {
                MessageBox.Show(
                    "Warning: " + errors.Length.ToString() + " errors occurred while attempting to add directories recursively.  Some of the content will not be added to the list.",
                    "I/O Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            return newList;
        }

        /// <summary>
        /// Copies the checkbox state back into the property so that drops made later use it.
        /// </summary>
        protected void chkAddRecursively_CheckedChanged(object sender, EventArgs e)
        {
            AddItemsRecursively = chkAddRecursively.Checked;
        }

        /// <summary>
        /// Any change to the grid's binding collection refreshes the labels and repaints the
        /// control.
        /// </summary>
        protected void DataBindings_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            UpdateLabels();
            this.Invalidate();
        }

        /// <summary>
        /// Fires for additions, removals and item changes in the bound list, keeping the item count
        /// label current.
        /// </summary>
        private void Items_ListChanged(object sender, ListChangedEventArgs e)
        {
            UpdateLabels();
            this.Invalidate();
        }

        /// <summary>
        /// Releases the designer components and the update timer, then removes the wait handlers
        /// installed through the setter methods. Exceptions thrown while removing the handlers or
        /// during base disposal are swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // the update timer would otherwise keep ticking and refreshing the disposed grid
            if (disposing && (_UpdateTimer != null))
            {
                _UpdateTimer.Dispose();
            }
            try
            {
                RemoveWaitStartedHandler();
                RemoveWaitFinishedHandler();
                base.Dispose(disposing);
            }
            catch (Exception) { }
        }

        #region Code Generated By The Windows Form Designer
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Designer layout. The grid is added to Controls first, which puts it at the front of the
        /// z-order, so it is docked last and fills the space the right and bottom panels leave. The
        /// three designer columns are discarded when BindItems clears the columns and binds the
        /// list.
        /// </summary>
        private void InitializeComponent()
        {
            this.dgQueue = new System.Windows.Forms.DataGridView();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colInformation = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pnlControls1 = new System.Windows.Forms.Panel();
            this.btnMoveDown = new System.Windows.Forms.Button();
            this.btnMoveUp = new System.Windows.Forms.Button();
            this.btnAddRecursively = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemoveCompleted = new System.Windows.Forms.Button();
            this.btnRemoveSelected = new System.Windows.Forms.Button();
            this.pnlControls2 = new System.Windows.Forms.Panel();
            this.lblItemCount = new System.Windows.Forms.Label();
            this.chkAddRecursively = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dgQueue)).BeginInit();
            this.pnlControls1.SuspendLayout();
            this.pnlControls2.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgQueue
            // 
            this.dgQueue.AllowUserToAddRows = false;
            this.dgQueue.AllowUserToDeleteRows = false;
            this.dgQueue.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgQueue.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgQueue.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dgQueue.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.dgQueue.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgQueue.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colName,
            this.colStatus,
            this.colInformation});
            this.dgQueue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgQueue.Location = new System.Drawing.Point(0, 0);
            this.dgQueue.Name = "dgQueue";
            this.dgQueue.ReadOnly = true;
            this.dgQueue.RowHeadersVisible = false;
            this.dgQueue.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgQueue.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgQueue.Size = new System.Drawing.Size(765, 164);
            this.dgQueue.TabIndex = 0;
            this.dgQueue.DragDrop += new System.Windows.Forms.DragEventHandler(this.dgQueue_DragDrop);
            this.dgQueue.DragEnter += new System.Windows.Forms.DragEventHandler(this.dgQueue_DragEnter);
            // 
            // colName
            // 
            this.colName.HeaderText = "Name";
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            // 
            // colStatus
            // 
            this.colStatus.HeaderText = "Status";
            this.colStatus.Name = "colStatus";
            this.colStatus.ReadOnly = true;
            // 
            // colInformation
            // 
            this.colInformation.HeaderText = "Information";
            this.colInformation.Name = "colInformation";
            this.colInformation.ReadOnly = true;
            // 
            // pnlControls1
            // 
            this.pnlControls1.AllowDrop = true;
            this.pnlControls1.Controls.Add(this.btnMoveDown);
            this.pnlControls1.Controls.Add(this.btnMoveUp);
            this.pnlControls1.Controls.Add(this.btnAddRecursively);
            this.pnlControls1.Controls.Add(this.btnAdd);
            this.pnlControls1.Controls.Add(this.btnRemoveCompleted);
            this.pnlControls1.Controls.Add(this.btnRemoveSelected);
            this.pnlControls1.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlControls1.Location = new System.Drawing.Point(765, 0);
            this.pnlControls1.Name = "pnlControls1";
            this.pnlControls1.Size = new System.Drawing.Size(148, 191);
            this.pnlControls1.TabIndex = 1;
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMoveDown.Location = new System.Drawing.Point(4, 33);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.Size = new System.Drawing.Size(141, 23);
            this.btnMoveDown.TabIndex = 5;
            this.btnMoveDown.Text = "Move Down";
            this.btnMoveDown.UseVisualStyleBackColor = true;
            this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMoveUp.Location = new System.Drawing.Point(4, 4);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.Size = new System.Drawing.Size(141, 23);
            this.btnMoveUp.TabIndex = 4;
            this.btnMoveUp.Text = "Move Up";
            this.btnMoveUp.UseVisualStyleBackColor = true;
            this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
            // 
            // btnAddRecursively
            // 
            this.btnAddRecursively.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddRecursively.Location = new System.Drawing.Point(4, 90);
            this.btnAddRecursively.Name = "btnAddRecursively";
            this.btnAddRecursively.Size = new System.Drawing.Size(141, 23);
            this.btnAddRecursively.TabIndex = 3;
            this.btnAddRecursively.Text = "Add Items Recursively";
            this.btnAddRecursively.UseVisualStyleBackColor = true;
            this.btnAddRecursively.Click += new System.EventHandler(this.btnAddRecursively_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAdd.Location = new System.Drawing.Point(4, 61);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(141, 23);
            this.btnAdd.TabIndex = 2;
            this.btnAdd.Text = "Add Item";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemoveCompleted
            // 
            this.btnRemoveCompleted.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemoveCompleted.Location = new System.Drawing.Point(4, 148);
            this.btnRemoveCompleted.Name = "btnRemoveCompleted";
            this.btnRemoveCompleted.Size = new System.Drawing.Size(141, 23);
            this.btnRemoveCompleted.TabIndex = 1;
            this.btnRemoveCompleted.Text = "Remove Completed Items";
            this.btnRemoveCompleted.UseVisualStyleBackColor = true;
            this.btnRemoveCompleted.Click += new System.EventHandler(this.btnRemoveCompleted_Click);
            // 
            // btnRemoveSelected
            // 
            this.btnRemoveSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemoveSelected.Location = new System.Drawing.Point(4, 119);
            this.btnRemoveSelected.Name = "btnRemoveSelected";
            this.btnRemoveSelected.Size = new System.Drawing.Size(141, 23);
            this.btnRemoveSelected.TabIndex = 0;
            this.btnRemoveSelected.Text = "Remove Selected Items";
            this.btnRemoveSelected.UseVisualStyleBackColor = true;
            this.btnRemoveSelected.Click += new System.EventHandler(this.btnRemoveSelected_Click);
            // 
            // pnlControls2
            // 
            this.pnlControls2.Controls.Add(this.lblItemCount);
            this.pnlControls2.Controls.Add(this.chkAddRecursively);
            this.pnlControls2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlControls2.Location = new System.Drawing.Point(0, 164);
            this.pnlControls2.Name = "pnlControls2";
            this.pnlControls2.Size = new System.Drawing.Size(765, 27);
            this.pnlControls2.TabIndex = 2;
            // 
            // lblItemCount
            // 
            this.lblItemCount.AutoSize = true;
            this.lblItemCount.Location = new System.Drawing.Point(4, 6);
            this.lblItemCount.Name = "lblItemCount";
            this.lblItemCount.Size = new System.Drawing.Size(49, 13);
            this.lblItemCount.TabIndex = 2;
            this.lblItemCount.Text = "N Item(s)";
            // 
            // chkAddRecursively
            // 
            this.chkAddRecursively.AutoSize = true;
            this.chkAddRecursively.Location = new System.Drawing.Point(472, 6);
            this.chkAddRecursively.Name = "chkAddRecursively";
            this.chkAddRecursively.Size = new System.Drawing.Size(290, 17);
            this.chkAddRecursively.TabIndex = 1;
            this.chkAddRecursively.Text = "Add Items Recursively When Dropped Onto The Queue";
            this.chkAddRecursively.UseVisualStyleBackColor = true;
            this.chkAddRecursively.CheckedChanged += new System.EventHandler(this.chkAddRecursively_CheckedChanged);
            // 
            // ProcessableItemQueueGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgQueue);
            this.Controls.Add(this.pnlControls2);
            this.Controls.Add(this.pnlControls1);
            this.Name = "ProcessableItemQueueGrid";
            this.Size = new System.Drawing.Size(913, 191);
            ((System.ComponentModel.ISupportInitialize)(this.dgQueue)).EndInit();
            this.pnlControls1.ResumeLayout(false);
            this.pnlControls2.ResumeLayout(false);
            this.pnlControls2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion Code Generated By The Windows Form Designer
        #endregion Methods
    }
}
#endregion Namespace: GarvoVo.DaVinci.GUI
