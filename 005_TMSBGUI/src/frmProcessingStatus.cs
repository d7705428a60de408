/*
 * Shows live progress for a threaded run over a list of base directories: one EngineStatusDisplay
 * per engine thread stacked in a scrolling panel, a queue grid with one row per directory, and
 * overall memory, processor, process-count and time-remaining figures. The constructor builds the
 * queue, subscribes to the GUI engine monitor's events, creates the displays and only then starts
 * the controller. Engine events arrive on worker threads and are re-invoked on the UI thread
 * before they touch any control. A WinForms timer polls process counts and overall performance,
 * while each finished image triggers a throttled recalculation of the total time remaining.
 * _CurrentState decides whether Stop and closing must ask the user first.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Text;
using GarvoVo.Utility;
using GarvoVo.DaVinci;
using GarvoVo.DaVinci.GUI;

namespace TMSBGUI
{
    /// <summary>
    /// Summary description for frmProcessingStatus.
    /// </summary>
    public class frmProcessingStatus : System.Windows.Forms.Form
    {
        #region Private Constants

        /// <summary>
        /// Milliseconds between performance refreshes. The timer fires at this rate, and
        /// TimerTickFunction also skips its work unless at least this long has passed since the
        /// last refresh, so a tick that arrives early does nothing.
        /// </summary>
        protected const int _PerformanceDataUpdateInterval = 5000;
        /// <summary>
        /// Milliseconds the closing handler blocks the UI thread after a confirmed forced stop,
        /// before it scans for leftover processes.
        /// </summary>
        protected const int _SleepLengthWaitForForceStop = 5000;
        /// <summary>
        /// Minimum gap in milliseconds between two overall time estimates. The constructor
        /// backdates _LastTimeEstimationUpdate by this amount so that the first request is not
        /// throttled.
        /// </summary>
        protected const int _MinimumTimeEstimationInterval = 10000;
        /// <summary>
        /// Pixels taken off the panel width when sizing each status display, so a display fits
        /// beside a visible vertical scroll bar. For example, a 1185-pixel panel gives 1160-pixel
        /// displays with the scroll bar shown and 1180-pixel displays without it.
        /// </summary>
        protected const int _StatusDisplayVersusPanelWidthFudgeFactorWithScrollBars = 25;
        protected const int _StatusDisplayVersusPanelWidthFudgeFactorWithoutScrollBars = 5;

        #endregion

        #region Private Properties

        private System.Windows.Forms.SplitContainer scSplit;
        private System.Windows.Forms.Panel pnlEngineStatus;
        private System.Windows.Forms.Panel pnlQueue;
        private ProcessableItemQueueGrid pqgQueue;
        private System.Windows.Forms.Panel pnlOverallStats;
        private System.Windows.Forms.Panel pnlBottomControls;
        private System.Windows.Forms.Button btnResume;
        private System.Windows.Forms.Button btnPause;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Label lblDirectoriesProcessed;
        private System.Windows.Forms.TextBox txtMemoryStats;
        private System.Windows.Forms.TextBox txtProcessorStats;
        private System.Windows.Forms.Label lblProcessCount;
        private System.Windows.Forms.Label lblEstimatedTimeRemaining;
        private System.Windows.Forms.Button btnClose;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Running from construction until the user confirms a stop or the controller reports
        /// completion, then Stopped. No shown code sets it back to Running.
        /// </summary>
        protected enum ProcessingFormState:int { Running, Stopped }
        
        /// <summary>
        /// Read by Stop and by the closing handler to decide whether a warning prompt is needed.
        /// </summary>
        protected ProcessingFormState _CurrentState;
        protected frmMain _ParentForm;
        protected TMSBGUIEngineMonitor _GUIEngineMonitor;
        /// <summary>
        /// Kept only so that Dispose can dispose it together with the GUI monitor.
        /// </summary>
        protected TMSBCommandLineEngineMonitor _CLEngineMonitor;

        /// <summary>
        /// One display per engine thread, indexed by the engine number carried in each event's
        /// arguments. The handlers index it directly, so every engine number they receive must be
        /// below its length.
        /// </summary>
        protected EngineStatusDisplay[] _StatusDisplays;
        protected int _TotalDirectories;
        protected int _ProcessedDirectories;
        protected string _EstimatedTimeRemainingString;
        /// <summary>
        /// Average confidence of the overall estimate. ResetState starts it at 1.0, and it is saved
        /// and restored together with the string when an estimate fails.
        /// </summary>
        protected float _EstimatedTimeRemainingConfidence;
        protected int _ProcessCount;
        protected string _CurrentMemoryUsageString;
        protected string _MaxMemoryUsageString;
        protected string _AverageMemoryUsageString;
        protected string _MedianMemoryUsageString;
        protected string _CurrentProcessorUsageString;
        protected string _MaxProcessorUsageString;
        protected string _AverageProcessorUsageString;
        protected string _MedianProcessorUsageString;

        protected System.Windows.Forms.Timer _UpdateTimer;
        /// <summary>
        /// Time of the last performance refresh. TimerTickFunction compares against it and resets
        /// it only after a refresh actually runs.
        /// </summary>
        protected DateTime _LastPerformanceDataUpdate;
        /// <summary>
        /// Time of the last overall estimate attempt, successful or not. It drives the throttle in
        /// UpdateTotalTimeRemainingFunction.
        /// </summary>
        protected DateTime _LastTimeEstimationUpdate;
        /// <summary>
        /// Static, so it is shared by every instance of this form. It serializes rebuilds of the
        /// engine status panel.
        /// </summary>
        public static readonly object StatusPanelLockObject = new object();
        /// <summary>
        /// Held for the whole of a performance refresh in TimerTickFunction.
        /// </summary>
        public static readonly object PerformanceDataLockObject = new object();
        /// <summary>
        /// Guards only the check-and-set of _UpdatingTotalTimeRemaining, not the estimate itself.
        /// </summary>
        public static readonly object UpdatingTotalTimeRemainingLockObject = new object();
        /// <summary>
        /// True while an overall estimate is being computed, so that a second request made
        /// meanwhile returns at once.
        /// </summary>
        protected bool _UpdatingTotalTimeRemaining;
        /// <summary>
        /// Stays false until the first image finishes. Until then UpdateTotalTimeRemainingFunction
        /// returns without computing anything.
        /// </summary>
        protected bool _TimeEstimationDataExists;
        /// <summary>
        /// Extension orders, lowercase and without the dot, tried in turn by
        /// GetThumbnailSourceIndex; the first listed extension that exists on disk wins. The
        /// thumbnail source and the default file are chosen from separate arrays, so either order
        /// can change without affecting the other.
        /// </summary>
        protected string[] _ExtensionPreferenceThumbnails = { "jpg", "tif", "bmp", "png" };
        protected string[] _ExtensionPreferenceDefaultFile = { "jpg", "tif", "bmp", "png" };

        #endregion

        #region Public Properties

        /// <summary>
        /// Setting replaces the whole array and rebuilds the panel at once. ResetStatusDisplays
        /// assigns a fresh array here that is all null, so that rebuild fills every slot through
        /// GetNewEngineStatusDisplay before the method's own loop replaces them.
        /// </summary>
        public EngineStatusDisplay[] StatusDisplays
        {
            get
            {
                return _StatusDisplays;
            }
            set
            {
                _StatusDisplays = value;
                UpdateStatusDisplayPanel();
            }
        }

        /// <summary>
        /// Setting only swaps the field. The grid already placed in pnlQueue stays where it is, and
        /// later queue updates go to the new object.
        /// </summary>
        public ProcessableItemQueueGrid QueueGrid
        {
            get
            {
                return pqgQueue;
            }
            set
            {
                pqgQueue = value;
            }
        }

        /// <summary>
        /// The setter refreshes the "Directories Processed: P / T" label, so it must be called on
        /// the UI thread.
        /// </summary>
        public int TotalDirectories
        {
            get
            {
                return _TotalDirectories;
            }
            set
            {
                _TotalDirectories = value;
                UpdateDirectoriesProcessedLabel();
            }
        }

        /// <summary>
        /// EngineExecutionCompleteFunction increments this through the property, so each increment
        /// also refreshes the label.
        /// </summary>
        public int ProcessedDirectories
        {
            get
            {
                return _ProcessedDirectories;
            }
            set
            {
                _ProcessedDirectories = value;
                UpdateDirectoriesProcessedLabel();
            }
        }

        /// <summary>
        /// Read and written by UpdateTotalTimeRemainingFunction, which saves the old value before
        /// estimating and writes it back if the estimate throws.
        /// </summary>
        public string EstimatedTimeRemainingString
        {
            get
            {
                return _EstimatedTimeRemainingString;
            }
            set
            {
                _EstimatedTimeRemainingString = value;
                UpdateTimeRemainingLabel();
            }
        }

        public float EstimatedTimeRemainingConfidence
        {
            get
            {
                return _EstimatedTimeRemainingConfidence;
            }
            set
            {
                _EstimatedTimeRemainingConfidence = value;
                UpdateTimeRemainingLabel();
            }
        }

        /// <summary>
        /// The setter writes the label directly, so it must run on the UI thread. TimerTickFunction
        /// sets it to the sum of active core counts over all engines.
        /// </summary>
        public int ProcessCount
        {
            get
            {
                return _ProcessCount;
            }
            set
            {
                _ProcessCount = value;
                lblProcessCount.Text = "Total Process Count: " + _ProcessCount.ToString();
            }
        }
        /// <summary>
        /// Each of the four memory setters rebuilds the whole text box. The box stays blank until
        /// all four strings are non-empty, so UpdateOverallPerformanceStats shows nothing new until
        /// its fourth assignment, which sets the current value last.
        /// </summary>
        public string CurrentMemoryUsageString
        {
            get
            {
                return _CurrentMemoryUsageString;
            }
            set
            {
                _CurrentMemoryUsageString = value;
                UpdateMemoryStatsLabel();
            }
        }

        public string MaxMemoryUsageString
        {
            get
            {
                return _MaxMemoryUsageString;
            }
            set
            {
                _MaxMemoryUsageString = value;
                UpdateMemoryStatsLabel();
            }
        }

        public string AverageMemoryUsageString
        {
            get
            {
                return _AverageMemoryUsageString;
            }
            set
            {
                _AverageMemoryUsageString = value;
                UpdateMemoryStatsLabel();
            }
        }

        public string MedianMemoryUsageString
        {
            get
            {
                return _MedianMemoryUsageString;
            }
            set
            {
                _MedianMemoryUsageString = value;
                UpdateMemoryStatsLabel();
            }
        }

        /// <summary>
        /// The processor strings follow the same rule as the memory strings: the text box fills
        /// only once all four are non-empty.
        /// </summary>
        public string CurrentProcessorUsageString
        {
            get
            {
                return _CurrentProcessorUsageString;
            }
            set
            {
                _CurrentProcessorUsageString = value;
                UpdateProcessorStatsLabel();
            }
        }

        public string MaxProcessorUsageString
        {
            get
            {
                return _MaxProcessorUsageString;
            }
            set
            {
                _MaxProcessorUsageString = value;
                UpdateProcessorStatsLabel();
            }
        }

        public string AverageProcessorUsageString
        {
            get
            {
                return _AverageProcessorUsageString;
            }
            set
            {
                _AverageProcessorUsageString = value;
                UpdateProcessorStatsLabel();
            }
        }

        public string MedianProcessorUsageString
        {
            get
            {
                return _MedianProcessorUsageString;
            }
            set
            {
                _MedianProcessorUsageString = value;
                UpdateProcessorStatsLabel();
            }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmProcessingStatus));
            this.scSplit = new System.Windows.Forms.SplitContainer();
            this.pnlEngineStatus = new System.Windows.Forms.Panel();
            this.pnlQueue = new System.Windows.Forms.Panel();
            this.pqgQueue = new GarvoVo.DaVinci.GUI.ProcessableItemQueueGrid();
            this.pnlOverallStats = new System.Windows.Forms.Panel();
            this.lblProcessCount = new System.Windows.Forms.Label();
            this.txtProcessorStats = new System.Windows.Forms.TextBox();
            this.txtMemoryStats = new System.Windows.Forms.TextBox();
            this.lblDirectoriesProcessed = new System.Windows.Forms.Label();
            this.pnlBottomControls = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblEstimatedTimeRemaining = new System.Windows.Forms.Label();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnResume = new System.Windows.Forms.Button();
            this.btnPause = new System.Windows.Forms.Button();
            this.scSplit.Panel1.SuspendLayout();
            this.scSplit.Panel2.SuspendLayout();
            this.scSplit.SuspendLayout();
            this.pnlQueue.SuspendLayout();
            this.pnlOverallStats.SuspendLayout();
            this.pnlBottomControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // scSplit
            // 
            this.scSplit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scSplit.Location = new System.Drawing.Point(0, 0);
            this.scSplit.Name = "scSplit";
            this.scSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // scSplit.Panel1
            // 
            this.scSplit.Panel1.Controls.Add(this.pnlEngineStatus);
            // 
            // scSplit.Panel2
            // 
            this.scSplit.Panel2.Controls.Add(this.pnlQueue);
            this.scSplit.Panel2.Controls.Add(this.pnlBottomControls);
            this.scSplit.Size = new System.Drawing.Size(1185, 609);
            this.scSplit.SplitterDistance = 366;
            this.scSplit.TabIndex = 1;
            // 
            // pnlEngineStatus
            // 
            this.pnlEngineStatus.AutoScroll = true;
            this.pnlEngineStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlEngineStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlEngineStatus.Location = new System.Drawing.Point(0, 0);
            this.pnlEngineStatus.Name = "pnlEngineStatus";
            this.pnlEngineStatus.Size = new System.Drawing.Size(1185, 366);
            this.pnlEngineStatus.TabIndex = 0;
            this.pnlEngineStatus.Resize += new System.EventHandler(this.pnlEngineStatus_Resize);
            // 
            // pnlQueue
            // 
            this.pnlQueue.Controls.Add(this.pqgQueue);
            this.pnlQueue.Controls.Add(this.pnlOverallStats);
            this.pnlQueue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlQueue.Location = new System.Drawing.Point(0, 0);
            this.pnlQueue.Name = "pnlQueue";
            this.pnlQueue.Size = new System.Drawing.Size(1185, 201);
            this.pnlQueue.TabIndex = 1;
            // 
            // pqgQueue
            // 
            this.pqgQueue.AddItemsRecursively = false;
            this.pqgQueue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pqgQueue.EnableButtonAddItem = true;
            this.pqgQueue.EnableButtonAddItemsRecursively = true;
            this.pqgQueue.EnableButtonRemoveCompleted = true;
            this.pqgQueue.EnableButtonRemoveSelected = true;
            this.pqgQueue.EnableDragAndDrop = false;
            this.pqgQueue.ItemTypeNamePlural = "Directories";
            this.pqgQueue.ItemTypeNameSingular = "Directory";
            this.pqgQueue.Location = new System.Drawing.Point(0, 0);
            this.pqgQueue.Name = "pqgQueue";
            this.pqgQueue.ShowAddRecursivelyCheckbox = false;
            this.pqgQueue.ShowControlButtons = false;
            this.pqgQueue.Size = new System.Drawing.Size(1011, 201);
            this.pqgQueue.TabIndex = 0;
            // 
            // pnlOverallStats
            // 
            this.pnlOverallStats.Controls.Add(this.lblProcessCount);
            this.pnlOverallStats.Controls.Add(this.txtProcessorStats);
            this.pnlOverallStats.Controls.Add(this.txtMemoryStats);
            this.pnlOverallStats.Controls.Add(this.lblDirectoriesProcessed);
            this.pnlOverallStats.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlOverallStats.Location = new System.Drawing.Point(1011, 0);
            this.pnlOverallStats.Name = "pnlOverallStats";
            this.pnlOverallStats.Size = new System.Drawing.Size(174, 201);
            this.pnlOverallStats.TabIndex = 1;
            // 
            // lblProcessCount
            // 
            this.lblProcessCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProcessCount.Location = new System.Drawing.Point(10, 32);
            this.lblProcessCount.Name = "lblProcessCount";
            this.lblProcessCount.Size = new System.Drawing.Size(159, 13);
            this.lblProcessCount.TabIndex = 7;
            this.lblProcessCount.Text = "Total Process Count: 7";
            this.lblProcessCount.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtProcessorStats
            // 
            this.txtProcessorStats.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtProcessorStats.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtProcessorStats.Location = new System.Drawing.Point(10, 128);
            this.txtProcessorStats.Multiline = true;
            this.txtProcessorStats.Name = "txtProcessorStats";
            this.txtProcessorStats.ReadOnly = true;
            this.txtProcessorStats.Size = new System.Drawing.Size(155, 68);
            this.txtProcessorStats.TabIndex = 6;
            this.txtProcessorStats.Text = "Overall Processor Use:\r\n\t25% [Current]\r\n\t100% [Max]\r\n\t50% [Avg]\r\n\t47% [Med]";
            this.txtProcessorStats.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMemoryStats
            // 
            this.txtMemoryStats.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMemoryStats.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtMemoryStats.Location = new System.Drawing.Point(10, 54);
            this.txtMemoryStats.Multiline = true;
            this.txtMemoryStats.Name = "txtMemoryStats";
            this.txtMemoryStats.ReadOnly = true;
            this.txtMemoryStats.Size = new System.Drawing.Size(155, 68);
            this.txtMemoryStats.TabIndex = 5;
            this.txtMemoryStats.Text = "Overall Memory Use:\r\n\t47 MiB [Current]\r\n\t512MiB [Max]\r\n\t298 MiB [Avg]\r\n\t256MiB [Med]";
            this.txtMemoryStats.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblDirectoriesProcessed
            // 
            this.lblDirectoriesProcessed.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDirectoriesProcessed.Location = new System.Drawing.Point(6, 10);
            this.lblDirectoriesProcessed.Name = "lblDirectoriesProcessed";
            this.lblDirectoriesProcessed.Size = new System.Drawing.Size(163, 13);
            this.lblDirectoriesProcessed.TabIndex = 4;
            this.lblDirectoriesProcessed.Text = "Directories Processed: 26 / 354";
            this.lblDirectoriesProcessed.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // pnlBottomControls
            // 
            this.pnlBottomControls.Controls.Add(this.btnClose);
            this.pnlBottomControls.Controls.Add(this.lblEstimatedTimeRemaining);
            this.pnlBottomControls.Controls.Add(this.btnStop);
            this.pnlBottomControls.Controls.Add(this.btnResume);
            this.pnlBottomControls.Controls.Add(this.btnPause);
            this.pnlBottomControls.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottomControls.Location = new System.Drawing.Point(0, 201);
            this.pnlBottomControls.Name = "pnlBottomControls";
            this.pnlBottomControls.Size = new System.Drawing.Size(1185, 38);
            this.pnlBottomControls.TabIndex = 2;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Enabled = false;
            this.btnClose.Location = new System.Drawing.Point(1060, 8);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(120, 23);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // lblEstimatedTimeRemaining
            // 
            this.lblEstimatedTimeRemaining.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblEstimatedTimeRemaining.Location = new System.Drawing.Point(3, 13);
            this.lblEstimatedTimeRemaining.Name = "lblEstimatedTimeRemaining";
            this.lblEstimatedTimeRemaining.Size = new System.Drawing.Size(673, 13);
            this.lblEstimatedTimeRemaining.TabIndex = 3;
            this.lblEstimatedTimeRemaining.Text = "Estimated Time Remaining For All Directories: Between 1 Hour, 23 Minutes and 2 Hours, 47 Minutes";
            // 
            // btnStop
            // 
            this.btnStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStop.Location = new System.Drawing.Point(934, 8);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(120, 23);
            this.btnStop.TabIndex = 2;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnResume
            // 
            this.btnResume.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnResume.Enabled = false;
            this.btnResume.Location = new System.Drawing.Point(808, 8);
            this.btnResume.Name = "btnResume";
            this.btnResume.Size = new System.Drawing.Size(120, 23);
            this.btnResume.TabIndex = 1;
            this.btnResume.Text = "Resume";
            this.btnResume.UseVisualStyleBackColor = true;
            this.btnResume.Click += new System.EventHandler(this.btnResume_Click);
            // 
            // btnPause
            // 
            this.btnPause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPause.Location = new System.Drawing.Point(682, 8);
            this.btnPause.Name = "btnPause";
            this.btnPause.Size = new System.Drawing.Size(120, 23);
            this.btnPause.TabIndex = 0;
            this.btnPause.Text = "Pause";
            this.btnPause.UseVisualStyleBackColor = true;
            this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
            // 
            // frmProcessingStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1185, 609);
            this.Controls.Add(this.scSplit);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmProcessingStatus";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Processing Status - The Mirror's Surface Breaks";
            this.scSplit.Panel1.ResumeLayout(false);
            this.scSplit.Panel2.ResumeLayout(false);
            this.scSplit.ResumeLayout(false);
            this.pnlQueue.ResumeLayout(false);
            this.pnlOverallStats.ResumeLayout(false);
            this.pnlOverallStats.PerformLayout();
            this.pnlBottomControls.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Construction / Destruction

        /// <summary>
        /// Order matters here. The monitor must be stored before BuildQueue and
        /// ResetStatusDisplays, because both read its controller. The handlers are attached before
        /// processing starts, so no early event is missed. CreateHandle forces the window handle so
        /// that InvokeRequired and Invoke work for events raised before the form is shown.
        /// </summary>
        public frmProcessingStatus(frmMain parentForm,
                                   TMSBGUIEngineMonitor monitor,
                                   TMSBCommandLineEngineMonitor clMonitor)
        {
			// Must run first, because ResetState and the property setters write to controls
			// created here.
			InitializeComponent();

            // initialize variables
            _UpdatingTotalTimeRemaining = false;
            _TimeEstimationDataExists = false;

            // set up parent pointers
            _ParentForm = parentForm;

            // setting up form event handlers
            this._CurrentState = ProcessingFormState.Running;
            // Intercepts every close, including the Close button, so that a running job can be
            // confirmed or cancelled.
            this.FormClosing += new FormClosingEventHandler(frmProcessingStatus_FormClosing);

            // reset the form state (but don't update the queue items)
            ResetState();

            // store references to the engine monitor
            this._GUIEngineMonitor = monitor;
            this._CLEngineMonitor = clMonitor;

            // add the items from the engine monitor to the queue
            this.BuildQueue();

            // assign handlers to events
            _GUIEngineMonitor.ScriptBeingGenerated += new TMSBGUIEngineMonitor.ScriptBeingGeneratedHandler(OnScriptBeingGenerated);
            _GUIEngineMonitor.ScriptGenerated += new TMSBGUIEngineMonitor.ScriptGeneratedHandler(OnScriptGenerated);
            _GUIEngineMonitor.ImageProcessingStarted += new TMSBGUIEngineMonitor.ImageProcessingStartedHandler(OnImageStarted);
            _GUIEngineMonitor.ImageProcessingFinished += new TMSBGUIEngineMonitor.ImageProcessingFinishedHandler(OnImageFinished);
            _GUIEngineMonitor.DirectoryProcessingStarted += new TMSBGUIEngineMonitor.DirectoryProcessingStartedHandler(OnDirectoryStarted);
            _GUIEngineMonitor.DirectoryProcessingFinished += new TMSBGUIEngineMonitor.DirectoryProcessingFinishedHandler(OnDirectoryFinished);
            _GUIEngineMonitor.EngineExecutionComplete += new TMSBGUIEngineMonitor.EngineExecutionCompleteHandler(OnEngineExecutionComplete);
            _GUIEngineMonitor.EngineControllerExecutionComplete += new TMSBGUIEngineMonitor.EngineControllerExecutionCompleteHandler(OnEngineControllerExecutionComplete);
            _GUIEngineMonitor.WaitingForProcessingThread += new TMSBGUIEngineMonitor.WaitingForProcessingThreadHandler(OnWaitingForProcessingThread);
            _GUIEngineMonitor.DirectoryProcessingError += new TMSBGUIEngineMonitor.DirectoryProcessingErrorHandler(OnDirectoryProcessingError);

            // Set after the queue is built. For example, 354 base directories show "Directories
            // Processed: 0 / 354".
            TotalDirectories = _GUIEngineMonitor.Controller.BaseDirectories.Length;
            
            // create new status displays, reserve vertical space
            ResetStatusDisplays(_GUIEngineMonitor.Controller.EngineControllerConfiguration.EngineThreadCount);

            // start processing.
            CreateHandle();
            // Processing begins only after the handle exists and every handler is attached, so
            // even the earliest engine events can be marshalled to this thread.
            _GUIEngineMonitor.Controller.ExecuteProcessingThreaded();

            // initialize performance data tracking data
            _LastPerformanceDataUpdate = DateTime.Now;
            // Backdated by the full throttle interval, so the first estimate request after an
            // image finishes runs immediately.
            _LastTimeEstimationUpdate =
                DateTime.Now - TimeSpan.FromMilliseconds(_MinimumTimeEstimationInterval);

            // A Windows Forms timer raises Tick on the UI thread, so TimerTickFunction normally
            // takes its non-invoking branch.
            _UpdateTimer = new System.Windows.Forms.Timer();
            _UpdateTimer.Interval = _PerformanceDataUpdateInterval;
            _UpdateTimer.Tick += new EventHandler(_UpdateTimer_Tick);
            // Enabled last, once every field the tick reads is set.
            // EngineControllerExecutionCompleteFunction disables it again.
            _UpdateTimer.Enabled = true;
        }

        ~frmProcessingStatus()
        {
            this.Dispose();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Cleared first. EngineControllerExecutionCompleteFunction checks this field for null
            // before reporting queue results back to the parent.
            _ParentForm = null;

            // unassign the event from the timer
            if (_UpdateTimer != null)
            {
                // Unhooks the tick before disposing the timer, so no further tick reaches this
                // form while it is torn down.
                _UpdateTimer.Tick -= new EventHandler(_UpdateTimer_Tick);
            }

            try
            {
                // destroy the timer
                if (_UpdateTimer != null)
                {
                    _UpdateTimer.Dispose();
                }
            }
            catch (Exception ex)
            {
                // ditch any exception - we can't do anything to
                // hit it again if we run into it, and at this moment
                // we're trying to close down. :)
            }

            // try to dispose the engine monitors
            try
            {
                // The form owns both monitors and disposes them itself. Each sits in its own try
                // block, so a failure in one does not skip the rest of the teardown.
                if (_GUIEngineMonitor != null)
                {
                    _GUIEngineMonitor.Dispose();
                }
            }
            catch (Exception ex)
            {
                // ditch any exception - we can't do anything to
                // hit it again if we run into it, and at this moment
                // we're trying to close down. :)
            }

            // try to dispose the engine monitors
            try
            {
                if (_CLEngineMonitor != null)
                {
                    _CLEngineMonitor.Dispose();
                }
            }
            catch (Exception ex)
            {
                // ditch any exception - we can't do anything to
                // hit it again if we run into it, and at this moment
                // we're trying to close down. :)
            }

            // dispose of any resources we hooked up as event handlers, since the
            // objects raising the events may have a longer lifetime than we do.
            try
            {
                // A failure here is written to the console rather than thrown, so base.Dispose
                // below still runs.
                this.Events.Dispose();
            }
            catch (System.Exception ex)
            {
                Console.WriteLine("Error disposing of delegate list: " + ex.Message);
            }

            // call the base class' dispose
            base.Dispose( disposing );
        }

        #endregion Construction / Destruction

        #region Event Handlers

        /// <summary>
        /// Runs on the UI thread and only forwards to TimerTickFunction.
        /// </summary>
        protected void _UpdateTimer_Tick(Object sender, EventArgs e)
        {
            TimerTickFunction();
        }

        /// <summary>
        /// Call back function from the form's event handlers.
        /// </summary>
        private delegate void TimerTickCallback();

        /// <summary>
        /// Re-invokes itself on the UI thread when needed. Under the performance lock it refreshes
        /// the controller's core tracking and then each engine's, writes per-engine and total
        /// process counts, and refreshes the overall memory and processor text.
        /// </summary>
        protected void TimerTickFunction()
        {
            if (this.InvokeRequired)
            {
                TimerTickCallback d = new TimerTickCallback(TimerTickFunction);
                this.Invoke(d);
            }
            else
            {
                lock (PerformanceDataLockObject)
                {
                    // determine if enough time has passed since we
                    // updated the performance data
                    TimeSpan timeSinceLastUpdate =
                        DateTime.Now - _LastPerformanceDataUpdate;
                    if ((timeSinceLastUpdate.TotalMilliseconds) >=
                            _PerformanceDataUpdateInterval)
                    {
                        // update the core tracking on all engines
                        _GUIEngineMonitor.Controller.UpdateEngineCoreStatus();

                        // for each status display / engine combo...
                        int totalProcesses = 0;
                        // Walks the controller's engines by index into _StatusDisplays, so there
                        // must be at least as many displays as engines. An engine slot with no
                        // Engine counts as zero. For example, counts of 2, none and 3 show 2, 0
                        // and 3, with a total of 5.
                        for (int i = 0; i < _GUIEngineMonitor.Controller.Engines.Length; i++)
                        {
                            int engineProcessCount = 0;
                            if (_GUIEngineMonitor.Controller.Engines[i].Engine != null)
                            {
                                // ...update the performance data...
                                _GUIEngineMonitor.Controller.Engines[i].Engine.UpdateEngineCoreStatus();
                                engineProcessCount = _GUIEngineMonitor.Controller.Engines[i].Engine.ActiveEngineCoreCount;
                            }
                            _StatusDisplays[i].ProcessCount = engineProcessCount;
                            totalProcesses += engineProcessCount;
                        }
                        // Goes through the property so that the total label is refreshed as well.
                        this.ProcessCount = totalProcesses;

                        // ...and display the overall stats
                        UpdateOverallPerformanceStats();

                        // update our timer
                        _LastPerformanceDataUpdate = DateTime.Now;
                    }
                }
            }
        }


        /// <summary>
        /// Linear search by exact string comparison against the name DirectoryStartedFunction
        /// records. It returns the first match when names repeat and -1 when none matches.
        /// </summary>
        public int IndexOfStatusDisplay(string directoryName)
        {
            for (int i = 0; i < _StatusDisplays.Length; i++)
            {
                if (_StatusDisplays[i].DirectoryName == directoryName)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Copies the thumbnail and performance flags from the controller configuration and sizes
        /// the display to the panel's current width, allowing for the scroll bar.
        /// </summary>
        protected EngineStatusDisplay GetNewEngineStatusDisplay()
        {
            EngineStatusDisplay newStatus = new EngineStatusDisplay();
            if(_GUIEngineMonitor.Controller.EngineControllerConfiguration.DisplayImageThumbnails)
            {
                newStatus.DisplayThumbnails = true;
            }
            else
            {
                newStatus.DisplayThumbnails = false;
            }
            if(_GUIEngineMonitor.Controller.EngineControllerConfiguration.CollectPerformanceData)
            {
                newStatus.DisplayPerformanceData = true;
            }
            else
            {
                newStatus.DisplayPerformanceData = false;
            }
            if (pnlEngineStatus.VerticalScroll.Visible)
            {
                newStatus.Width = pnlEngineStatus.Width - _StatusDisplayVersusPanelWidthFudgeFactorWithScrollBars;
            }
            else
            {
                newStatus.Width = pnlEngineStatus.Width - _StatusDisplayVersusPanelWidthFudgeFactorWithoutScrollBars;
            }
            return newStatus;
        }

        /// <summary>
        /// Stacks the displays top to bottom, each Top being the sum of the heights above it. For
        /// example, displays 120 pixels high get tops 0, 120 and 240. The final call re-adds them
        /// to the panel in array order.
        /// </summary>
        public void ResetStatusDisplays (int engineCount)
        {
            StatusDisplays = new EngineStatusDisplay[engineCount];
            int currentY = 0;
            for(int i=0;i<engineCount;i++)
            {
                EngineStatusDisplay status = GetNewEngineStatusDisplay();
                status.Top = currentY;
                _StatusDisplays[i] = status;
                currentY += status.Height;
            }
            UpdateStatusDisplayPanel();
        }

        /// <summary>
        /// Clears the panel and re-adds every display with fresh Top and Width values, creating any
        /// display that is missing. Each step wraps its exception with the display number, and the
        /// outer catch wraps it again. A caller therefore sees "Couldn't update the status
        /// displays." with the detailed cause as its inner exception.
        /// </summary>
        protected void UpdateStatusDisplayPanel()
        {
            try
            {
                lock (StatusPanelLockObject)
                {
                    // clear the controls from the panel...
                    try
                    {
                        // Controls.Clear removes the displays without disposing them, so the same
                        // objects can be re-added below in array order.
                        pnlEngineStatus.Controls.Clear();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Couldn't clear the controls of pnlEngineStatus.",ex);
                    }
                    int currentY = 0;
                    // populate the panel with the engine status displays...
                    if (_StatusDisplays != null)
                    {
                        for (int i = 0; i < _StatusDisplays.Length; i++)
                        {
                            if (_StatusDisplays[i] == null)
                            {
                                try
                                {
                                    _StatusDisplays[i] = GetNewEngineStatusDisplay();
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Couldn't create the engine status display with number "+i.ToString()+".",ex);
                                }
                            }
                            _StatusDisplays[i].Top = currentY;
                            // The width depends on whether the scroll bar is visible when the
                            // rebuild runs. That is why a panel resize triggers a rebuild.
                            if (pnlEngineStatus.VerticalScroll.Visible)
                            {
                                try
                                {
                                    _StatusDisplays[i].Width = pnlEngineStatus.Width - _StatusDisplayVersusPanelWidthFudgeFactorWithScrollBars;
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Couldn't set the width of engine status display with number "+i.ToString()+" (VerticalScroll is Visible).",ex);
                                }
                            }
                            else
                            {
                                try
                                {
                                    _StatusDisplays[i].Width = pnlEngineStatus.Width - _StatusDisplayVersusPanelWidthFudgeFactorWithoutScrollBars;
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Couldn't set the width of engine status display with number "+i.ToString()+" (VerticalScroll is not Visible).",ex);
                                }
                            }
                            try
                            {
                                pnlEngineStatus.Controls.Add(_StatusDisplays[i]);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Couldn't add the engine status display with number "+i.ToString()+" to pnlEngineStatus.",ex);
                            }
                            try
                            {
                                currentY += _StatusDisplays[i].Height;
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Couldn't add the height of engine status display with number "+i.ToString()+" to currentY.",ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Couldn't update the status displays.",ex);
            }
        }

        /// <summary>
        /// Writes the fields directly instead of through the setters, then refreshes each label
        /// once per group. The empty strings leave both stats boxes blank, and ProcessCount goes
        /// through its property so that its label resets to 0.
        /// </summary>
        public void ResetState()
        {
            _TotalDirectories = 0;
            _ProcessedDirectories = 0;
            UpdateDirectoriesProcessedLabel();
            _EstimatedTimeRemainingString = "Waiting For Data...";
            _EstimatedTimeRemainingConfidence = 1.0f;
            UpdateTimeRemainingLabel();
            _CurrentMemoryUsageString = "";
            _MaxMemoryUsageString = "";
            _AverageMemoryUsageString = "";
            _MedianMemoryUsageString = "";
            UpdateMemoryStatsLabel();
            _CurrentProcessorUsageString = "";
            _MaxProcessorUsageString = "";
            _AverageProcessorUsageString = "";
            _MedianProcessorUsageString = "";
            UpdateProcessorStatsLabel();
            ProcessCount = 0;
        }

        /// <summary>
        /// For example, 26 processed of 354 gives "Directories Processed: 26 / 354".
        /// </summary>
        protected void UpdateDirectoriesProcessedLabel()
        {
            lblDirectoriesProcessed.Text = "Directories Processed: " + _ProcessedDirectories.ToString() + " / " + _TotalDirectories.ToString();
        }

        protected void UpdateTimeRemainingLabel()
        {
            lblEstimatedTimeRemaining.Text = "";
        }

        /// <summary>
        /// Builds five lines in the order current, max, average, median, with the current value
        /// tagged "[Last]". For example, "47 MiB" as current gives the line "47 MiB [Last]". If any
        /// of the four strings is empty, the box is cleared instead.
        /// </summary>
        protected void UpdateMemoryStatsLabel()
        {
            if((_CurrentMemoryUsageString != "")
               && (_MaxMemoryUsageString != "")
               && (_AverageMemoryUsageString != "")
               && (_MedianMemoryUsageString != ""))
            {
                StringBuilder newString = new StringBuilder();
                newString.Append("Overall Memory Use: ");
                newString.Append(System.Environment.NewLine);
                newString.Append(_CurrentMemoryUsageString);
                newString.Append(" [Last]");
                newString.Append(System.Environment.NewLine);
                newString.Append(_MaxMemoryUsageString);
                newString.Append(" [Max]");
                newString.Append(System.Environment.NewLine);
                newString.Append(_AverageMemoryUsageString);
                newString.Append(" [Avg]");
                newString.Append(System.Environment.NewLine);
                newString.Append(_MedianMemoryUsageString);
                newString.Append(" [Med]");
                txtMemoryStats.Text = newString.ToString();
            }
            else
            {
                txtMemoryStats.Text = "";
            }
        }

        /// <summary>
        /// Uses the same layout and the same all-four rule as the memory text, with the heading
        /// "Overall Processor Use:".
        /// </summary>
        protected void UpdateProcessorStatsLabel()
        {
            if((_CurrentProcessorUsageString != "")
               && (_MaxProcessorUsageString != "")
               && (_AverageProcessorUsageString != "")
               && (_MedianProcessorUsageString != ""))
            {
                StringBuilder newString = new StringBuilder();
                newString.Append("Overall Processor Use: ");
                newString.Append(System.Environment.NewLine);
                newString.Append(_CurrentProcessorUsageString);
                newString.Append(" [Last]");
                newString.Append(System.Environment.NewLine);
                newString.Append(_MaxProcessorUsageString);
                newString.Append(" [Max]");
                newString.Append(System.Environment.NewLine);
                newString.Append(_AverageProcessorUsageString);
                newString.Append(" [Avg]");
                newString.Append(System.Environment.NewLine);
                newString.Append(_MedianProcessorUsageString);
                newString.Append(" [Med]");
                txtProcessorStats.Text = newString.ToString();
            }
            else
            {
                txtProcessorStats.Text = "";
            }
        }

        #endregion Event Handlers

        #region User Initiated Events

        /// <summary>
        /// Swaps the button states before calling the controller, so a second click cannot reach
        /// Pause while it is still running.
        /// </summary>
        private void btnPause_Click(object sender, System.EventArgs e)
        {
            btnPause.Enabled = false;
            btnResume.Enabled = true;
            _GUIEngineMonitor.Controller.Pause();
        }

        private void btnResume_Click(object sender, System.EventArgs e)
        {
            btnPause.Enabled = true;
            btnResume.Enabled = false;
            _GUIEngineMonitor.Controller.Resume();
        }

        /// <summary>
        /// Shares Stop with the closing handler, so both paths ask for the same confirmation.
        /// </summary>
        private void btnStop_Click(object sender, System.EventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// Goes through the FormClosing handler. This button is enabled only after Stop or after
        /// the controller reports completion.
        /// </summary>
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// While running, the user is asked here and then asked again inside Stop. Only two Yes
        /// answers close the window: it then waits _SleepLengthWaitForForceStop and offers to kill
        /// leftover processes. Once stopped, closing goes straight to the leftover-process check.
        /// </summary>
        private void frmProcessingStatus_FormClosing(Object sender,
                                                     FormClosingEventArgs e)
        {
            if (_CurrentState == ProcessingFormState.Running)
            {
                DialogResult result =
                    MessageBox.Show("Warning: processing activity is still taking place. If you choose to close this window, that activity will be forcibly ended. This may leave the image directories in an inconsistent state, requiring you to perform manual cleanup of their contents. Are you sure you want to close this window? If you are unsure, you should choose No.",
                                    "Processing Incomplete",
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                {
                    Stop();
                    // Stop asks once more. A No there leaves processing running, so the window
                    // stays open.
                    if (_CurrentState == ProcessingFormState.Running)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // Blocks the UI thread for 5000 ms so that the forced stop can take effect
                    // before the process scan runs.
                    System.Threading.Thread.Sleep(_SleepLengthWaitForForceStop);
                    CheckForDaVinciProcesses();
                }
                else
                {
                    // A No at the first prompt keeps the window open and leaves processing
                    // running.
                    e.Cancel = true;
                }
            }
            else
            {
                CheckForDaVinciProcesses();
            }
        }

        #endregion User Initiated Events

        #region Event Sub-Handlers

        // user wants to forcibly stop
        protected void Stop()
        {
            // Asks only while Running. Once Stopped, it proceeds without a prompt.
            bool okayToStop = false;
            if (_CurrentState == ProcessingFormState.Running)
            {
                DialogResult result =
                    MessageBox.Show("Warning: processing activity is still taking place. If you choose to stop processing, that activity will be forcibly ended. This may leave the image directories in an inconsistent state, requiring you to perform manual cleanup of their contents. Are you sure you want to stop processing? If you are unsure, you should choose No.",
                                    "Processing Incomplete",
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                {
                    okayToStop = true;
                }
            }
            else
            {
                okayToStop = true;
            }
            if(okayToStop)
            {
                // The state is set before ForceStop is called, so the closing handler's recheck
                // after Stop sees Stopped.
                _CurrentState = ProcessingFormState.Stopped;
                btnPause.Enabled = false;
                btnStop.Text = "Stopping";
                btnStop.Enabled = false;
                btnClose.Enabled = true;
                _GUIEngineMonitor.Controller.ForceStop();
                // Every display gets the error flag and then the Failed status. Failed is what
                // EngineExecutionCompleteFunction checks when it chooses between Error and
                // Finished for a directory.
                FailAllStatusDisplays();
                SetAllStatusDisplays(EngineStatusDisplay.EngineDisplayStatus.Failed);
            }
        }

        /// <summary>
        /// Skips empty slots, so it can run before every display has been created.
        /// </summary>
        protected void SetAllStatusDisplays(EngineStatusDisplay.EngineDisplayStatus newStatus)
        {
            for (int i = 0; i < _StatusDisplays.Length; i++)
            {
                if (_StatusDisplays[i] != null)
                {
                    _StatusDisplays[i].DisplayStatus = newStatus;
                }
            }
        }

        protected void FailAllStatusDisplays()
        {
            for (int i = 0; i < _StatusDisplays.Length; i++)
            {
                if (_StatusDisplays[i] != null)
                {
                    _StatusDisplays[i].HasRegisteredError = true;
                }
            }
        }

        /// <summary>
        /// Looks up processes by a fixed name for the execution platform converted from the
        /// controller configuration, and offers to kill them. Each Kill has its own try, so one
        /// failure does not stop the rest. A report appears only when something failed; for
        /// example, 3 found, 2 killed and 1 refused gives "2 process(es) were successfully killed.
        /// 1 ...". Any exception from the lookup is swallowed, so closing continues.
        /// </summary>
        protected void CheckForDaVinciProcesses()
        {
            try
            {
                Process[] processes =
                    ProcessLocator.GetProcesses("dshadow",
                                                true,
                                                TMSBEngineControllerConfiguration.BLUExecutionPlatformFromBLDVExecutionPlatform(_GUIEngineMonitor.Controller.EngineControllerConfiguration.ExecutionPlatform));
                // With no matching process, nothing is shown.
                if (processes.Length > 0)
                {
                    DialogResult result =
                        MessageBox.Show("Warning: " + processes.Length.ToString() + " DaVinci processes are still running on this system. These processes may or may not have been launched by TMSB. Do you want TMSB to forcibly end these processes? Choosing Yes may be dangerous. Choose No if you are unsure.",
                                        "DaVinci Processes Detected",
                                        MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Warning);
                    if (result == DialogResult.Yes)
                    {
                        int successes = 0;
                        int failures = 0;
                        foreach (Process p in processes)
                        {
                            try
                            {
                                p.Kill();
                                successes++;
                            }
                            catch (Exception pe)
                            {
                                failures++;
                            }
                        }
                        if (failures > 0)
                        {
                            // we couldn't kill some of these
                            MessageBox.Show(successes.ToString() + " process(es) were successfully killed. " + failures.ToString() + " processs(es) could not be killed. You should manually kill these processes, or reboot your computer.",
                                            "Error Killing Processes",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // eh, ditch any error here...
            }
        }

        /// <summary>
        /// Raised on a worker thread; the work is done by ImageStartedFunction.
        /// </summary>
        public void OnImageStarted(Object sender, ImageEventArgs a)
        {
            ImageStartedFunction(sender, a);
        }
        
        private delegate void ImageStartedCallback(Object sender, ImageEventArgs a);

        /// <summary>
        /// Skips engines whose Engine is null. With more than one active core the status reads, for
        /// example, "Processing 3 Images"; with one or none it names the image.
        /// </summary>
        protected void ImageStartedFunction(Object sender, ImageEventArgs a)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    ImageStartedCallback d = 
                        new ImageStartedCallback(ImageStartedFunction);
                    // Invoke is synchronous, so the worker thread waits for the UI thread. An
                    // exception thrown by the handler body on the UI thread comes back through
                    // Invoke and is swallowed here as well.
                    this.Invoke(d, new object[] { sender, a });
                }
                catch (System.Exception ex)
                {
                    // we do not want to propogate this exception up - this
                    // is just a cosmetic thing, and it might have real
                    // consequences if we run into this error
                }
            }
            else
            {
                if (_GUIEngineMonitor.Controller.Engines[a.EngineNumber].Engine != null)
                {
                    int engineCoreCount = _GUIEngineMonitor.Controller.Engines[a.EngineNumber].Engine.ActiveEngineCoreCount;
                    if (engineCoreCount > 1)
                    {
                        _StatusDisplays[a.EngineNumber].CurrentStatus = "Processing " + engineCoreCount.ToString() + " Images";
                    }
                    else
                    {
                        _StatusDisplays[a.EngineNumber].CurrentStatus = "Processing Image '" + a.ImageName + "'";
                    }
                }
            }
        }

        public void OnImageFinished(Object sender, ImageFinishedEventArgs a)
        {
            ImageFinishedFunction(sender, a);
        }

        private delegate void ImageFinishedCallback(Object sender, ImageFinishedEventArgs a);

        /// <summary>
        /// Runs on the UI thread. It updates the engine's image counters, adds to the queue row's
        /// success count, refreshes that engine's own estimate and memory and processor figures,
        /// queues thumbnails, sets the status text and finally requests a new overall estimate.
        /// </summary>
        protected void ImageFinishedFunction(Object sender, ImageFinishedEventArgs a)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    ImageFinishedCallback d =
                        new ImageFinishedCallback(ImageFinishedFunction);
                    this.Invoke(d, new object[] { sender, a });
                }
                catch (System.Exception ex)
                {
                    // we do not want to propogate this exception up - this
                    // is just a cosmetic thing, and it might have real
                    // consequences if we run into this error
                }
            }
            else
            {
                // The total only grows, so a smaller count reported later for the same directory
                // does not shrink it.
                if (_StatusDisplays[a.EngineNumber].TotalImages < a.TotalImagesInDirectory)
                {
                    _StatusDisplays[a.EngineNumber].TotalImages = a.TotalImagesInDirectory;
                }
                // One event can cover several images, so the count is added rather than
                // incremented by one.
                _StatusDisplays[a.EngineNumber].ProcessedImages += a.ImageCount;
                // update the queue grid
                IncrementQueueItemSuccessCount(a.BaseDirectory, a.ImageCount);
                // update the estimated time remaining
                TimeRemainingInformation timeRemaining =
                    _GUIEngineMonitor.Controller.Engines[a.EngineNumber].Engine.Tracker.GetTimeRemainingInformation();
                // This estimate comes from this engine's own tracker, not from the monitor's meta
                // tracker that drives the overall label.
                _StatusDisplays[a.EngineNumber].EstimatedTimeRemainingString =
                    timeRemaining.EstimatedTimeRemainingLongString;
                _StatusDisplays[a.EngineNumber].EstimatedTimeRemainingConfidence =
                    timeRemaining.EstimatedTimeRemainingAverageConfidence;
                // update the memory and performance data for this core
                _StatusDisplays[a.EngineNumber].MaxMemoryUsageString =
                    _GUIEngineMonitor.Controller.GetMemoryUsageString(a.MemoryUseTracker.Maximum,
                                                                      true);
                _StatusDisplays[a.EngineNumber].MedianMemoryUsageString =
                    _GUIEngineMonitor.Controller.GetMemoryUsageString(a.MemoryUseTracker.GetMedianValue(),
                                                                      true);
                _StatusDisplays[a.EngineNumber].AverageMemoryUsageString =
                    _GUIEngineMonitor.Controller.GetMemoryUsageString(a.MemoryUseTracker.GetAverageValue(),
                                                                      true);
                _StatusDisplays[a.EngineNumber].CurrentMemoryUsageString =
                    _GUIEngineMonitor.Controller.GetMemoryUsageString(a.MemoryUseTracker.CurrentValue,
                                                                      true);
                _StatusDisplays[a.EngineNumber].MaxProcessorUsageString =
                    _GUIEngineMonitor.Controller.GetPercentProcessorTimeString(a.ProcessorTimeTracker.Maximum,
                                                                               true);
                _StatusDisplays[a.EngineNumber].MedianProcessorUsageString =
                    _GUIEngineMonitor.Controller.GetPercentProcessorTimeString(a.ProcessorTimeTracker.GetMedianValue(),
                                                                               true);
                _StatusDisplays[a.EngineNumber].AverageProcessorUsageString =
                    _GUIEngineMonitor.Controller.GetPercentProcessorTimeString(a.ProcessorTimeTracker.GetAverageValue(),
                                                                               true);
                _StatusDisplays[a.EngineNumber].CurrentProcessorUsageString =
                    _GUIEngineMonitor.Controller.GetPercentProcessorTimeString(a.ProcessorTimeTracker.CurrentValue,
                                                                               true);

                // display thumbnails of the images that were output
                if (a.OutputImages.Length > 0)
                {
                    // Groups output paths by file name without extension, keeping each base name
                    // once in first-seen order. For example, a.jpg, a.tif and b.png give the bases
                    // a and b.
                    ArrayList images = new ArrayList();
                    for (int i = 0; i < a.OutputImages.Length; i++)
                    {
                        String fileName = Path.GetFileNameWithoutExtension(a.OutputImages[i]);
                        if (!images.Contains(fileName))
                        {
                            images.Add(fileName);
                        }
                    }

                    // iterate through the base filenames and see if any of the paths contain one of
                    // our 'preferred' thumbnail extensions. if so, set that one as the default file,
                    // and if not just set the first in the list...
                    foreach (string baseFilePath in images)
                    {
                        // Collects every distinct path that shares this base name; for base a that
                        // is a.jpg and a.tif.
                        ArrayList outputImageList = new ArrayList();
                        for (int i = 0; i < a.OutputImages.Length; i++)
                        {
                            string path = a.OutputImages[i];
                            if (baseFilePath == Path.GetFileNameWithoutExtension(path))
                            {
                                if (!outputImageList.Contains(path))
                                {
                                    outputImageList.Add(path);
                                }
                            }
                        }
                        // The list can never be empty, because each base name came from one of
                        // these paths, so index 0 below is always valid.
                        string[] imagePaths = (string[])outputImageList.ToArray("".GetType());
                        // Passes all the paths, the default-file pick and the thumbnail pick. With
                        // a.tif and a.jpg both on disk and jpg preferred, both picks are a.jpg.
                        // With no preferred extension found on disk, both fall back to the first
                        // path.
                        _StatusDisplays[a.EngineNumber].QueueThumbnail(imagePaths,
                                                                       imagePaths[GetThumbnailSourceIndex(imagePaths, _ExtensionPreferenceDefaultFile)],
                                                                       imagePaths[GetThumbnailSourceIndex(imagePaths, _ExtensionPreferenceThumbnails)]);
                    }
                }

                // After a finish, any active cores give "Processing N Image(s)", with "Image" when
                // N is 1. With no active cores the text names the finished image. The display then
                // mirrors the engine's current state.
                if (_GUIEngineMonitor.Controller.Engines[a.EngineNumber].Engine != null)
                {
                    int engineCoreCount = _GUIEngineMonitor.Controller.Engines[a.EngineNumber].Engine.ActiveEngineCoreCount;
                    if (engineCoreCount > 0)
                    {
                        string imagesString = " Images";
                        if(engineCoreCount == 1)
                        {
                            imagesString = " Image";
                        }
                        _StatusDisplays[a.EngineNumber].CurrentStatus = "Processing " + engineCoreCount.ToString() + imagesString;
                    }
                    else
                    {
                        _StatusDisplays[a.EngineNumber].CurrentStatus = "Finished Image '" + a.ImageName + "'";
                    }
                    // set the state of this status display according to that of the underlying engine
                    _StatusDisplays[a.EngineNumber].UpdateState
                        (_GUIEngineMonitor.Controller.Engines[a.EngineNumber].Engine.CurrentState);
                }
                // update this whenever an image finishes so that the user gets 'instant feedback'
                _TimeEstimationDataExists = true;
                // Requested on every finished image, but the 10-second throttle in
                // UpdateTotalTimeRemainingFunction drops most of these requests.
                UpdateTotalTimeRemaining();
            }
        }

        /// <summary>
        /// Tries each extension in preference order and returns the first index found. Otherwise it
        /// returns 0, so a non-empty array always yields a valid index. For example, x.png and
        /// x.bmp with the order jpg, tif, bmp, png return 1, for the bmp file.
        /// </summary>
        protected int GetThumbnailSourceIndex(string[] imagePaths, string[] extensionPreference)
        {
            int thumbnailSourceIndex = -1;
            for (int i = 0; i < extensionPreference.Length; i++)
            {
                thumbnailSourceIndex = GetThumbnailSourceIndexIteration(imagePaths, extensionPreference[i]);
                if (thumbnailSourceIndex >= 0)
                {
                    return thumbnailSourceIndex;
                }
            }
            return 0;
        }

        /// <summary>
        /// Only files that exist on disk count. The extension is trimmed of spaces and the leading
        /// dot and then lowercased, so "X.JPG" matches "jpg". The first matching path wins.
        /// </summary>
        protected int GetThumbnailSourceIndexIteration(string[] imagePaths,string fileExtension)
        {
            for (int i = 0; i < imagePaths.Length; i++)
            {
                if(File.Exists(imagePaths[i]))
                {
                    string extension = Path.GetExtension(imagePaths[i]).Trim().TrimStart('.').ToLower();
                    if(extension == fileExtension)
                    {
                        return i;                        
                    }
                }
            }
            return -1;
        }

        #region Directory

        public void OnDirectoryStarted(Object sender,
                                       DirectoryProcessingArgs d)
        {
            DirectoryStartedFunction(sender, d);
        }

        private delegate void DirectoryStartedCallback(Object sender, DirectoryProcessingArgs d);
        /// <summary>
        /// Resets the engine's display, records the directory name that IndexOfStatusDisplay
        /// searches, and marks the queue row Processing.
        /// </summary>
        protected void DirectoryStartedFunction(Object sender,
                                                DirectoryProcessingArgs d)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    DirectoryStartedCallback dd =
                        new DirectoryStartedCallback(DirectoryStartedFunction);
                    this.Invoke(dd, new object[] { sender, d });
                }
                catch (System.Exception ex)
                {
                    // we do not want to propogate this exception up - this
                    // is just a cosmetic thing, and it might have real
                    // consequences if we run into this error
                }
            }
            else
            {
                _StatusDisplays[d.EngineNumber].ResetState();
                _StatusDisplays[d.EngineNumber].DirectoryName = d.DirectoryPath;
                _StatusDisplays[d.EngineNumber].CurrentStatus =
                    "Beginning Processing";
                UpdateQueueItemStatus(d.DirectoryPath, ProcessableItemStatus.Processing);
            }
        }

        public void OnDirectoryFinished(Object sender,
                                        DirectoryProcessingArgs d)
        {
            DirectoryFinishedFunction(sender, d);
        }

        private delegate void DirectoryFinishedCallback(Object sender, DirectoryProcessingArgs d);
        /// <summary>
        /// Only changes the status text. Counting and the final queue status happen in
        /// EngineExecutionCompleteFunction.
        /// </summary>
        protected void DirectoryFinishedFunction(Object sender,
                                                 DirectoryProcessingArgs d)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    DirectoryFinishedCallback dd =
                        new DirectoryFinishedCallback(DirectoryFinishedFunction);
                    this.Invoke(dd, new object[] { sender, d });
                }
                catch (System.Exception ex)
                {
                    // we do not want to propogate this exception up - this
                    // is just a cosmetic thing, and it might have real
                    // consequences if we run into this error
                }
            }
            else
            {
                _StatusDisplays[d.EngineNumber].CurrentStatus =
                    "Finishing Processing";
            }
        }

        public void OnEngineExecutionComplete(Object sender,
                                              DirectoryProcessingArgs d)
        {
            EngineExecutionCompleteFunction(sender, d);
        }

        private delegate void EngineExecutionCompleteCallback(Object sender, DirectoryProcessingArgs d);
        /// <summary>
        /// Counts one processed directory per call, requests an overall estimate, marks the display
        /// completed and mirrors the engine state. It then turns a still-Running display into Idle
        /// and settles the directory's queue status.
        /// </summary>
        protected void EngineExecutionCompleteFunction(Object sender,
                                                       DirectoryProcessingArgs d)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    EngineExecutionCompleteCallback ed =
                        new EngineExecutionCompleteCallback(EngineExecutionCompleteFunction);
                    this.Invoke(ed, new object[] { sender, d });
                }
                catch (System.Exception ex)
                {
                    // we do not want to propogate this exception up - this
                    // is just a cosmetic thing, and it might have real
                    // consequences if we run into this error
                }
            }
            else
            {
                // Goes through the getter and setter, so the directories label is refreshed too.
                ProcessedDirectories++;
                UpdateTotalTimeRemaining();
                _StatusDisplays[d.EngineNumber].SetCompleted();
                _StatusDisplays[d.EngineNumber].CurrentStatus = "Finished Processing";
                _StatusDisplays[d.EngineNumber].UpdateState(_GUIEngineMonitor.Controller.Engines[d.EngineNumber].Engine.CurrentState);

                // A display that still shows Running after its engine completes is shown as Idle
                // instead.
                if (_StatusDisplays[d.EngineNumber].DisplayStatus == EngineStatusDisplay.EngineDisplayStatus.Running)
                {
                    _StatusDisplays[d.EngineNumber].DisplayStatus = EngineStatusDisplay.EngineDisplayStatus.Idle;
                }

                // A directory is marked Error if an error event marked it Failed at
                // any point, or if its display ended in Failed. Otherwise it is marked Finished.
                // Paths that aren't in the queue are ignored.
                if (pqgQueue.Items.Contains(d.DirectoryPath))
                {
                    // check to see if we've failed
                    ProcessableItem item = pqgQueue.Items[d.DirectoryPath];
                    if (item.Status == ProcessableItemStatus.Failed
                        || _StatusDisplays[d.EngineNumber].DisplayStatus == EngineStatusDisplay.EngineDisplayStatus.Failed)
                    {
                        UpdateQueueItemStatus(d.DirectoryPath, ProcessableItemStatus.Error);
                    }
                    else
                    {
                        UpdateQueueItemStatus(d.DirectoryPath, ProcessableItemStatus.Finished);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a new thread per request, and that thread immediately invokes back onto the UI
        /// thread. The caller therefore returns at once, and the estimate runs later on the UI
        /// thread. If the thread cannot start, that request is dropped.
        /// </summary>
        protected void UpdateTotalTimeRemaining()
        {
            Thread t = new Thread(new ThreadStart(UpdateTotalTimeRemainingFunction));
            try
            {
                t.Start();
            }
            catch (System.Exception ex)
            {
                // ditch the exception. we don't need this function to run
            }
        }

        private delegate void UpdateTotalTimeRemainingCallback();

        /// <summary>
        /// Throttled to one attempt per 10 seconds and skipped while another attempt runs or before
        /// any image has finished. It takes the overall estimate from the meta tracker scaled by
        /// the monitor's multiplier, then compares it with the running engines' own estimates. The
        /// timestamp is reset even when the estimate throws, so the next try still waits the full
        /// interval.
        /// </summary>
        protected void UpdateTotalTimeRemainingFunction()
        {
            if (this.InvokeRequired)
            {
                try
                {
                    UpdateTotalTimeRemainingCallback ttrc =
                        new UpdateTotalTimeRemainingCallback(UpdateTotalTimeRemainingFunction);
                    this.Invoke(ttrc);
                }
                catch (System.Exception ex)
                {
                    // we do not want to propogate this exception up - this
                    // is just a cosmetic thing, and it might have real
                    // consequences if we run into this error
                }
            }
            else
            {
                // determine if enough time has passed since our last
                // time estimation update - if so, update the time
                // estimation
                {
                    TimeSpan ts =
                        DateTime.Now - _LastTimeEstimationUpdate;
                    // For example, an attempt 4 seconds after the last one returns here without
                    // touching the busy flag.
                    if (ts.TotalMilliseconds < _MinimumTimeEstimationInterval)
                    {
                        return;
                    }
                }
                lock (UpdatingTotalTimeRemainingLockObject)
                {
                    if (_UpdatingTotalTimeRemaining
                        || !_TimeEstimationDataExists)
                    {
                        return;
                    }
                    else
                    {
                        _UpdatingTotalTimeRemaining = true;
                    }
                }
                // Saved so that a failed estimate leaves the label as it was.
                string oldString = EstimatedTimeRemainingString;
                float oldConfidence = EstimatedTimeRemainingConfidence;
                try
                {
                    double multiplier = _GUIEngineMonitor.GetTimeRemainingMultiplier();

                    TimeRemainingInformation value =
                        _GUIEngineMonitor.MetaTracker.GetTimeRemainingInformation(multiplier);

                    // TimeSpan.MinValue marks "no running engine seen", since any real value
                    // exceeds it. By the end of the loop, minTime holds the largest average,
                    // maxMaxTime the largest median and aveMaxTime the largest max.
                    TimeSpan minTime = TimeSpan.MinValue;
                    TimeSpan maxMaxTime = TimeSpan.MinValue;
                    TimeSpan aveMaxTime = TimeSpan.MinValue;

                    string s = value.EstimatedTimeRemainingLongString;
                    float f = value.EstimatedTimeRemainingAverageConfidence;

                    bool shouldPassValue = false;
                    // Only engines that exist and are in the Running state contribute.
                    for (int i = 0; i < _GUIEngineMonitor.Controller.Engines.Length; i++)
                    {
                        if (_GUIEngineMonitor.Controller.Engines[i].Engine != null
                            && _GUIEngineMonitor.Controller.Engines[i].Engine.CurrentState == TMSBEngineState.Running)
                        {
                            TimeRemainingInformation coreValue =
                                _GUIEngineMonitor.Controller.Engines[i].Engine.Tracker.GetTimeRemainingInformation();
                            if (coreValue.EstimatedTimeRemainingAverage > minTime)
                            {
                                minTime = coreValue.EstimatedTimeRemainingAverage;
                            }
                            if (coreValue.EstimatedTimeRemainingMedian > maxMaxTime)
                            {
                                maxMaxTime = coreValue.EstimatedTimeRemainingMedian;
                            }
                            if (coreValue.EstimatedTimeRemainingMax > aveMaxTime)
                            {
                                aveMaxTime = coreValue.EstimatedTimeRemainingMax;
                            }
                        }
                    }
                    // When the remaining element count is no more than the engine thread count,
                    // the per-engine range replaces the overall string only if its largest max is
                    // below the overall max. Otherwise the range is used only when the largest
                    // per-engine max exceeds the overall max. In that case the overall values are
                    // folded in first, so each of the three ends up as the larger of the engine
                    // figure and the overall figure. For example, with 4 threads and 3 elements
                    // left, the first rule applies. With no engine running, the overall string
                    // stays.
                    if (_GUIEngineMonitor.MetaTracker.GetRemainingElementCount() <= _GUIEngineMonitor.Controller.EngineControllerConfiguration.EngineThreadCount)
                    {
                        // For example, with an overall max of 40 minutes, a largest engine max of
                        // 25 minutes and 2 elements left on 4 threads, the engine range replaces
                        // the overall string.
                        if (aveMaxTime > TimeSpan.MinValue && aveMaxTime < value.EstimatedTimeRemainingMax)
                        {
                            shouldPassValue = true;
                        }
                    }
                    else
                    {
                        // For example, with an overall max of 30 minutes and an engine max of 45
                        // minutes, the average becomes the larger of the engine and overall
                        // averages, and the max stays at 45.
                        if (aveMaxTime > value.EstimatedTimeRemainingMax)
                        {
                            if (value.EstimatedTimeRemainingAverage > minTime)
                            {
                                minTime = value.EstimatedTimeRemainingAverage;
                            }
                            if (value.EstimatedTimeRemainingMedian > maxMaxTime)
                            {
                                maxMaxTime = value.EstimatedTimeRemainingMedian;
                            }
                            if (value.EstimatedTimeRemainingMax > aveMaxTime)
                            {
                                aveMaxTime = value.EstimatedTimeRemainingMax;
                            }
                            shouldPassValue = true;
                        }
                    }
                    // The replacement string is built from the largest average, median and max in
                    // that order. The confidence always comes from the overall estimate.
                    if (shouldPassValue)
                    {
                        s = _GUIEngineMonitor.MetaTracker.GetEstimatedTimeRemainingLongString(minTime,
                                                                                              maxMaxTime,
                                                                                              aveMaxTime);
                    }

                    // Goes through the setters, so the time-remaining label refresh runs for both
                    // values.
                    EstimatedTimeRemainingString = s;
                    EstimatedTimeRemainingConfidence = f;
                }
                catch (System.Exception ex)
                {
                    EstimatedTimeRemainingString = oldString;
                    EstimatedTimeRemainingConfidence = oldConfidence;
                }
                // Reached after success or failure, so the busy flag is always cleared and the
                // next attempt is throttled from now.
                _LastTimeEstimationUpdate = DateTime.Now;
                _UpdatingTotalTimeRemaining = false;
            }
        }

        /// <summary>
        /// Reads the controller-wide trackers. Each assignment rebuilds its text box, and both
        /// boxes fill only after their fourth assignment, which sets the current value last.
        /// Invalidate then asks the form to repaint.
        /// </summary>
        protected void UpdateOverallPerformanceStats()
        {
            MaxMemoryUsageString =
                _GUIEngineMonitor.Controller.GetMemoryUsageString(
                    _GUIEngineMonitor.Controller.MemoryUseTracker.Maximum,
                    true);
            MedianMemoryUsageString =
                _GUIEngineMonitor.Controller.GetMemoryUsageString(
                    _GUIEngineMonitor.Controller.MemoryUseTracker.GetMedianValue(),
                    true);
            AverageMemoryUsageString =
                _GUIEngineMonitor.Controller.GetMemoryUsageString(
                    _GUIEngineMonitor.Controller.MemoryUseTracker.GetAverageValue(),
                    true);
            CurrentMemoryUsageString =
                _GUIEngineMonitor.Controller.GetMemoryUsageString(
                    _GUIEngineMonitor.Controller.MemoryUseTracker.CurrentValue,
                    true);
            MaxProcessorUsageString =
                _GUIEngineMonitor.Controller.GetPercentProcessorTimeString(
                    _GUIEngineMonitor.Controller.ProcessorTimeTracker.Maximum,
                    true);
            MedianProcessorUsageString =
                _GUIEngineMonitor.Controller.GetPercentProcessorTimeString(
                    _GUIEngineMonitor.Controller.ProcessorTimeTracker.GetMedianValue(),
                    true);
            AverageProcessorUsageString =
                _GUIEngineMonitor.Controller.GetPercentProcessorTimeString(
                    _GUIEngineMonitor.Controller.ProcessorTimeTracker.GetAverageValue(),
                    true);
            CurrentProcessorUsageString =
                _GUIEngineMonitor.Controller.GetPercentProcessorTimeString(
                    _GUIEngineMonitor.Controller.ProcessorTimeTracker.CurrentValue,
                    true);
            this.Invalidate();
        }

        public void OnDirectoryProcessingError(Object sender, DirectoryProcessingArgs d)
        {
            DirectoryProcessingErrorFunction(sender, d);
        }

        private delegate void DirectoryProcessingErrorCallback(
            Object sender, DirectoryProcessingArgs d);

        /// <summary>
        /// Marks the engine's display Failed with the text "Error", marks the queue row Failed and
        /// adds one error message. A row left Failed becomes Error when its engine completes.
        /// </summary>
        protected void DirectoryProcessingErrorFunction(Object sender, DirectoryProcessingArgs d)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    DirectoryProcessingErrorCallback dd =
                        new DirectoryProcessingErrorCallback(DirectoryProcessingErrorFunction);
                    this.Invoke(dd, new object[] { sender, d });
                }
                catch (System.Exception ex)
                {
                    // we do not want to propogate this exception up - this
                    // is just a cosmetic thing, and it might have real
                    // consequences if we run into this error
                }
            }
            else
            {
                this._StatusDisplays[d.EngineNumber].DisplayStatus = EngineStatusDisplay.EngineDisplayStatus.Failed;
                this._StatusDisplays[d.EngineNumber].CurrentStatus = "Error";
                UpdateQueueItemStatus(d.DirectoryPath,
                                      ProcessableItemStatus.Failed);
                IncrementQueueItemFailureCount(d.DirectoryPath, 1);
            }
        }

        public void OnEngineControllerExecutionComplete(Object sender, EngineManagementEventArgs e)
        {
            EngineControllerExecutionCompleteFunction(sender, e);
        }

        private delegate void EngineControllerExecutionCompleteCallback(
            Object sender, EngineManagementEventArgs e);

        /// <summary>
        /// Marks every display completed, shows all directories as processed, switches to Stopped
        /// and leaves only Close enabled. It sends the sorted queue back to the parent if one is
        /// still set, opens an error summary if the monitor collected any messages, and stops the
        /// timer.
        /// </summary>
        protected void EngineControllerExecutionCompleteFunction(Object sender, EngineManagementEventArgs e)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    EngineControllerExecutionCompleteCallback dd =
                        new EngineControllerExecutionCompleteCallback(EngineControllerExecutionCompleteFunction);
                    this.Invoke(dd, new object[] { sender, e });
                }
                catch (System.Exception ex)
                {
                    // we do not want to propogate this exception up - this
                    // is just a cosmetic thing, and it might have real
                    // consequences if we run into this error
                }
            }
            else
            {
                for (int i = 0; i < _StatusDisplays.Length; i++)
                {
                    _StatusDisplays[i].SetCompleted();
                }
                // Forces the label to "T / T" even when some directories ended early.
                ProcessedDirectories = TotalDirectories;
                _CurrentState = ProcessingFormState.Stopped;
                btnClose.Enabled = true;
                btnStop.Enabled = false;
                btnStop.Text = "Stop";
                btnPause.Enabled = false;
                btnResume.Enabled = false;
                if (_ParentForm != null)
                {
                    // The grid is sorted by status before its items are handed to the parent.
                    pqgQueue.SortBy(ProcessableItemQueueGrid.SortColumn.Status);
                    // communicate our status back to the GUI parent
                    _ParentForm.UpdateQueueItems(pqgQueue.Items);
                }
                if (_GUIEngineMonitor.ErrorMessages.Count > 0)
                {
                    frmErrorSummary summary =
                        new frmErrorSummary(_GUIEngineMonitor.ErrorMessages);
                    summary.Show();
                }
                // No further performance polling happens after completion.
                _UpdateTimer.Enabled = false;
            }
        }

        public void OnScriptBeingGenerated(Object sender, ThreadedEventArgs d)
        {
            ScriptBeingGeneratedFunction(sender, d);
        }

        private delegate void ScriptBeingGeneratedCallback(Object sender,
                                                           ThreadedEventArgs d);

        /// <summary>
        /// Only sets the engine's status text to "Generating Script".
        /// </summary>
        protected void ScriptBeingGeneratedFunction(Object sender,
                                                    ThreadedEventArgs d)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    ScriptBeingGeneratedCallback dd =
                        new ScriptBeingGeneratedCallback(ScriptBeingGeneratedFunction);
                    this.Invoke(dd, new object[] { sender, d });
                }
                catch (System.Exception ex)
                {
                    // we do not want to propogate this exception up - this
                    // is just a cosmetic thing, and it might have real
                    // consequences if we run into this error
                }
            }
            else
            {
                _StatusDisplays[d.EngineNumber].CurrentStatus =
                    "Generating Script";
            }
        }

        public void OnScriptGenerated(Object sender, CubeScriptGeneratedEventArgs d)
        {
            ScriptGeneratedFunction(sender, d);
        }

        private delegate void ScriptGeneratedCallback(Object sender,
                                                      CubeScriptGeneratedEventArgs d);

        /// <summary>
        /// Only sets the engine's status text to "Script Generated".
        /// </summary>
        protected void ScriptGeneratedFunction(Object sender,
                                               CubeScriptGeneratedEventArgs d)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    ScriptGeneratedCallback dd =
                        new ScriptGeneratedCallback(ScriptGeneratedFunction);
                    this.Invoke(dd, new object[] { sender, d });
                }
                catch (System.Exception ex)
                {
                    // we do not want to propogate this exception up - this
                    // is just a cosmetic thing, and it might have real
                    // consequences if we run into this error
                }
            }
            else
            {
                _StatusDisplays[d.EngineNumber].CurrentStatus =
                    "Script Generated";
            }
        }

        #endregion Directory

        #endregion Event Sub-Handlers

        #region Event Receiver

        /// <summary>
        /// Rebuilds the panel so that display widths follow the panel width and any change in
        /// scroll bar visibility.
        /// </summary>
        private void pnlEngineStatus_Resize(object sender, EventArgs e)
        {
            UpdateStatusDisplayPanel();
        }

        #endregion Event Receiver

        #region QueueGrid Methods

        /// <summary>
        /// Adds one Queued row with empty information per base directory, in controller order, then
        /// sorts by position. Every later queue update finds its row by this exact path string.
        /// </summary>
        protected void BuildQueue()
        {
            for (int i = 0; i < _GUIEngineMonitor.Controller.BaseDirectories.Length; i++)
            {
                ProcessableItem newItem = new ProcessableItem(_GUIEngineMonitor.Controller.BaseDirectories[i],
                                                              ProcessableItemStatus.Queued,
                                                              "");
                pqgQueue.Items.Add(newItem);
            }
            pqgQueue.SortBy(ProcessableItemQueueGrid.SortColumn.Position);
        }

        /// <summary>
        /// Sets an absolute count, whereas the Increment methods add to it. All four count methods
        /// refresh every row's message even when the directory is not in the queue.
        /// </summary>
        protected void UpdateQueueItemSuccessCount(string directoryName, int newCount)
        {
            if (pqgQueue.Items.Contains(directoryName))
            {
                pqgQueue.Items[directoryName].SuccessCount = newCount;
            }
            UpdateQueueItemStatusMessages();
        }

        protected void UpdateQueueItemFailureCount(string directoryName, int newCount)
        {
            if (pqgQueue.Items.Contains(directoryName))
            {
                pqgQueue.Items[directoryName].FailureCount = newCount;
            }
            UpdateQueueItemStatusMessages();
        }
        
        protected void IncrementQueueItemSuccessCount(string directoryName, int incrementAmount)
        {
            if (pqgQueue.Items.Contains(directoryName))
            {
                pqgQueue.Items[directoryName].SuccessCount += incrementAmount;
            }
            UpdateQueueItemStatusMessages();
        }

        protected void IncrementQueueItemFailureCount(string directoryName, int incrementAmount)
        {
            if (pqgQueue.Items.Contains(directoryName))
            {
                pqgQueue.Items[directoryName].FailureCount += incrementAmount;
            }
            UpdateQueueItemStatusMessages();
        }

        protected void UpdateQueueItemStatus(string directoryName,
                                             ProcessableItemStatus newStatus)
        {
            UpdateQueueItemStatus(directoryName, newStatus, "");
        }

        /// <summary>
        /// The message replaces Information only when it is non-empty. Row messages are refreshed
        /// only when the directory was found.
        /// </summary>
        protected void UpdateQueueItemStatus(string directoryName,
                                             ProcessableItemStatus newStatus,
                                             string message)
        {
            if (pqgQueue.Items.Contains(directoryName))
            {
                pqgQueue.Items[directoryName].Status = newStatus;
                if (message != "")
                {
                    pqgQueue.Items[directoryName].Information = message;
                }
                UpdateQueueItemStatusMessages();
            }
        }

        /// <summary>
        /// Rebuilds the default information of every row and then forces the grid to redraw, so
        /// each call costs one pass over the whole queue. For example, 0 successes give "No images
        /// generated", and 2 successes with 1 failure give "2 images generated, 1 error message".
        /// </summary>
        protected void UpdateQueueItemStatusMessages()
        {
            for (int i = 0; i < pqgQueue.Items.Count; i++)
            {
                ProcessableItem currentItem = pqgQueue.Items[i];
                StringBuilder newStatus = new StringBuilder();
                string imageGeneratedString = "No images generated";
                if (currentItem.SuccessCount == 1)
                {
                    imageGeneratedString = "1 image generated";
                }
                if (currentItem.SuccessCount > 1)
                {
                    imageGeneratedString = currentItem.SuccessCount.ToString() + " images generated";
                }
                newStatus.Append(imageGeneratedString);

                // A failed item with a failure count of zero still reports an error. For example,
                // 3 successes and status Error gives "3 images generated, One or
                // more error messages".
                if (currentItem.FailureCount > 0
                    || currentItem.Status == ProcessableItemStatus.Failed
                    || currentItem.Status == ProcessableItemStatus.Error)
                {
                    string failedString = "One or more error messages";
                    if (currentItem.FailureCount == 1)
                    {
                        failedString = currentItem.FailureCount.ToString() + " error message";
                    }
                    if (currentItem.FailureCount > 1)
                    {
                        failedString = currentItem.FailureCount.ToString() + " error messages";
                    }
                    newStatus.Append(", ");
                    newStatus.Append(failedString);
                }
                pqgQueue.Items[i].SetDefaultInformation(newStatus.ToString());
            }
            pqgQueue.ForceQueueUpdate();
        }

        /// <summary>
        /// Marshals itself directly instead of through a separate function and returns after the
        /// invoke. The waiting text appears only when the display's process count is 0, and that
        /// count changes only on timer refreshes, so it can lag by up to one interval.
        /// </summary>
        public void OnWaitingForProcessingThread(Object sender, EngineManagementEventArgs e)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke(new TMSBGUIEngineMonitor.WaitingForProcessingThreadHandler(OnWaitingForProcessingThread), new object[] { sender, e });
                }
                catch (System.Exception ex)
                {
                    // as with the other engine events, a status the closing form can't show is dropped
                }
                return;
            }
            if (_StatusDisplays[e.EngineNumber].ProcessCount == 0)
            {
                _StatusDisplays[e.EngineNumber].CurrentStatus =
                    "Waiting For An Available Processing Thread";
            }
        }

        #endregion
    }
}
