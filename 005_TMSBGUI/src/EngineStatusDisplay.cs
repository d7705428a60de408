/*
 * Renders one engine's progress as a bordered panel. Each property setter stores its value, and
 * all except the time-remaining confidence and the two visibility switches then call UpdateLabels,
 * which rebuilds the label texts, the progress bar and the background colour from the fields.
 * ResetState clears the fields and disposes the thumbnails between directories, and UpdateState
 * maps the engine's state onto Running or Failed. QueueThumbnail appends one picture box per
 * finished image to a strip that scrolls sideways. All members touch WinForms controls, so callers
 * must run them on the control's UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GarvoVo.DaVinci;
using GarvoVo.DaVinci.GUI;

namespace TMSBGUI
{
    /// <summary>
    /// Shows one engine of the processing status window: its directory, status, image progress,
    /// performance figures and thumbnails of the images it has finished.
    /// </summary>
    public class EngineStatusDisplay : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Picks the background colour in UpdateLabels: Running gives honeydew, Failed gives misty
        /// rose, and Idle gives the plain control colour.
        /// </summary>
        public enum EngineDisplayStatus : int { Idle, Running, Failed }

        /// <summary>
        /// Edge in pixels of each thumbnail box; the strip's height in InitializeComponent is
        /// derived from it.
        /// </summary>
        protected const int _ThumbnailSize = 56;

        protected string _DirectoryName;
        protected string _CurrentStatus;
        protected EngineDisplayStatus _DisplayStatus;
        /// <summary>
        /// While true, UpdateLabels draws the status text in dark red instead of the normal text
        /// colour; only ResetState or the setter clears it.
        /// </summary>
        protected bool _HasRegisteredError;
        protected int _ProcessCount;
        protected int _TotalImages;
        protected int _ProcessedImages;
        protected string _EstimatedTimeRemainingString;
        /// <summary>
        /// Stored for callers but not read by UpdateLabels, so its setter is the only value setter
        /// that does not repaint.
        /// </summary>
        protected float _EstimatedTimeRemainingConfidence;
        protected string _CurrentMemoryUsageString;
        protected string _MaxMemoryUsageString;
        protected string _AverageMemoryUsageString;
        protected string _MedianMemoryUsageString;
        protected string _CurrentProcessorUsageString;
        protected string _MaxProcessorUsageString;
        protected string _AverageProcessorUsageString;
        protected string _MedianProcessorUsageString;
        /// <summary>
        /// Read by QueueThumbnail; while false, new thumbnails are dropped rather than added
        /// hidden.
        /// </summary>
        protected bool _DisplayThumbnails;
        protected bool _DisplayPerformanceData;

        private System.Windows.Forms.Label lblDirectory;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.ProgressBar pbImages;
        private System.Windows.Forms.Label lblPerformance;
        private System.Windows.Forms.FlowLayoutPanel pnlThumbnails;

        #region Public Properties

        public string DirectoryName { get { return _DirectoryName; } set { _DirectoryName = value; UpdateLabels(); } }
        public EngineDisplayStatus DisplayStatus { get { return _DisplayStatus; } set { _DisplayStatus = value; UpdateLabels(); } }
        public bool HasRegisteredError { get { return _HasRegisteredError; } set { _HasRegisteredError = value; UpdateLabels(); } }
        public int ProcessCount { get { return _ProcessCount; } set { _ProcessCount = value; UpdateLabels(); } }
        public int TotalImages { get { return _TotalImages; } set { _TotalImages = value; UpdateLabels(); } }
        public int ProcessedImages { get { return _ProcessedImages; } set { _ProcessedImages = value; UpdateLabels(); } }
        public string EstimatedTimeRemainingString { get { return _EstimatedTimeRemainingString; } set { _EstimatedTimeRemainingString = value; UpdateLabels(); } }
        public float EstimatedTimeRemainingConfidence { get { return _EstimatedTimeRemainingConfidence; } set { _EstimatedTimeRemainingConfidence = value; } }
        public string CurrentMemoryUsageString { get { return _CurrentMemoryUsageString; } set { _CurrentMemoryUsageString = value; UpdateLabels(); } }
        public string MaxMemoryUsageString { get { return _MaxMemoryUsageString; } set { _MaxMemoryUsageString = value; UpdateLabels(); } }
        public string AverageMemoryUsageString { get { return _AverageMemoryUsageString; } set { _AverageMemoryUsageString = value; UpdateLabels(); } }
        public string MedianMemoryUsageString { get { return _MedianMemoryUsageString; } set { _MedianMemoryUsageString = value; UpdateLabels(); } }
        public string CurrentProcessorUsageString { get { return _CurrentProcessorUsageString; } set { _CurrentProcessorUsageString = value; UpdateLabels(); } }
        public string MaxProcessorUsageString { get { return _MaxProcessorUsageString; } set { _MaxProcessorUsageString = value; UpdateLabels(); } }
        public string AverageProcessorUsageString { get { return _AverageProcessorUsageString; } set { _AverageProcessorUsageString = value; UpdateLabels(); } }
        public string MedianProcessorUsageString { get { return _MedianProcessorUsageString; } set { _MedianProcessorUsageString = value; UpdateLabels(); } }

        public bool DisplayThumbnails
        {
            get { return _DisplayThumbnails; }
            // Only hides or shows the strip; thumbnails already added stay in it, and the labels
            // need no repaint.
            set { _DisplayThumbnails = value; pnlThumbnails.Visible = value; }
        }

        public bool DisplayPerformanceData
        {
            get { return _DisplayPerformanceData; }
            set { _DisplayPerformanceData = value; lblPerformance.Visible = value; }
        }

        public string CurrentStatus { get { return _CurrentStatus; } set { _CurrentStatus = value; UpdateLabels(); } }

        #endregion

        /// <summary>
        /// ResetState leaves the display Running and repaints with a null status, which string
        /// concatenation treats as empty; the next two lines switch to Idle, and the DisplayStatus
        /// setter repaints once more.
        /// </summary>
        public EngineStatusDisplay()
        {
            InitializeComponent();
            ResetState();
            _CurrentStatus = "Idle";
            DisplayStatus = EngineDisplayStatus.Idle;
        }

        /// <summary>
        /// Clears the figures and thumbnails of the previous directory.
        /// </summary>
        public void ResetState()
        {
            _DirectoryName = "";
            // A reset display turns green rather than Idle; _CurrentStatus and the two visibility
            // switches keep their values.
            _DisplayStatus = EngineDisplayStatus.Running;
            _HasRegisteredError = false;
            _ProcessCount = 0;
            _TotalImages = 0;
            _ProcessedImages = 0;
            _EstimatedTimeRemainingString = "";
            _EstimatedTimeRemainingConfidence = 1.0f;
            _CurrentMemoryUsageString = _MaxMemoryUsageString = _AverageMemoryUsageString = _MedianMemoryUsageString = "";
            _CurrentProcessorUsageString = _MaxProcessorUsageString = _AverageProcessorUsageString = _MedianProcessorUsageString = "";
            // Disposing a child control removes it from its parent's collection, so the count
            // drops on each pass and the loop ends.
            while (pnlThumbnails.Controls.Count > 0)
            {
                pnlThumbnails.Controls[0].Dispose();
            }
            UpdateLabels();
        }

        /// <summary>
        /// The engine has nothing left to run, so no time remains and no process is active.
        /// </summary>
        public void SetCompleted()
        {
            // Only the process count and the time estimate are cleared; the image counts and
            // thumbnails remain, so the finished totals stay visible.
            _ProcessCount = 0;
            _EstimatedTimeRemainingString = "";
            UpdateLabels();
        }

        /// <summary>
        /// A stopping or stopped engine shows Failed; any other state shows Running, unless the
        /// display has already failed.
        /// </summary>
        public void UpdateState(TMSBEngineState state)
        {
            // Failed is sticky: later running states do not turn the panel green again, and only
            // ResetState or the DisplayStatus setter brings it back to Running.
            if (state == TMSBEngineState.Stopping || state == TMSBEngineState.Stopped)
            {
                DisplayStatus = EngineDisplayStatus.Failed;
            }
            else if (_DisplayStatus != EngineDisplayStatus.Failed)
            {
                DisplayStatus = EngineDisplayStatus.Running;
            }
        }

        /// <summary>
        /// Adds a thumbnail of one finished image; double-clicking it opens defaultFile.
        /// </summary>
        public void QueueThumbnail(string[] imagePaths, string defaultFile, string thumbnailSourceFile)
        {
            // Checked before the box is built, so nothing is allocated while the strip is hidden,
            // and images finished in that time never get a thumbnail even if thumbnails are shown
            // later.
            if (!DisplayThumbnails)
            {
                return;
            }
            ClickableThumbnailPictureBox thumbnail = new ClickableThumbnailPictureBox();
            thumbnail.Size = new Size(_ThumbnailSize, _ThumbnailSize);
            // The box sorts its paths, so the files are picked by path after the paths are set.
            thumbnail.ImagePaths = imagePaths;
            // For example, a default file named img01.tif gives the name img01.
            thumbnail.ImageName = System.IO.Path.GetFileNameWithoutExtension(defaultFile);
            thumbnail.SetPrimaryImage(defaultFile);
            thumbnail.SetThumbnailSourceImage(thumbnailSourceFile);
            thumbnail.ReloadConfiguration();
            // WrapContents is off, so each new box goes to the right end of the single row.
            pnlThumbnails.Controls.Add(thumbnail);
        }

        protected void UpdateLabels()
        {
            lblDirectory.Text = _DirectoryName;
            // For example, status Running with 3 of 10 images and 2 processes gives Running, a
            // line break, then "3 of 10 images, 2 processes".
            string text = _CurrentStatus + Environment.NewLine + _ProcessedImages.ToString() + " of " + _TotalImages.ToString()
                + " images, " + _ProcessCount.ToString() + " processes";
            // An empty estimate, as after ResetState or SetCompleted, drops the third line
            // entirely.
            if (_EstimatedTimeRemainingString != "")
            {
                text += Environment.NewLine + "Estimated time remaining: " + _EstimatedTimeRemainingString;
            }
            lblStatus.Text = text;
            lblStatus.ForeColor = _HasRegisteredError ? Color.DarkRed : SystemColors.ControlText;
            // Maximum is kept at least 1 so a directory with zero images still has a valid range,
            // and Value is clamped to it because ProgressBar throws when Value exceeds Maximum;
            // for example, 12 processed of 10 shows a full bar at 10.
            pbImages.Maximum = Math.Max(1, _TotalImages);
            pbImages.Value = Math.Min(_ProcessedImages, pbImages.Maximum);
            // The eight figures are shown as the caller formatted them; empty ones leave only
            // their bracketed tags.
            lblPerformance.Text = "Memory: " + _CurrentMemoryUsageString + " [Last], " + _MaxMemoryUsageString + " [Max]" + Environment.NewLine
                + _AverageMemoryUsageString + " [Avg], " + _MedianMemoryUsageString + " [Med]" + Environment.NewLine
                + "Processor: " + _CurrentProcessorUsageString + " [Last], " + _MaxProcessorUsageString + " [Max]" + Environment.NewLine
                + _AverageProcessorUsageString + " [Avg], " + _MedianProcessorUsageString + " [Med]";
            switch (_DisplayStatus)
            {
                case EngineDisplayStatus.Running:
                    this.BackColor = Color.Honeydew;
                    break;
                case EngineDisplayStatus.Failed:
                    this.BackColor = Color.MistyRose;
                    break;
                default:
                    this.BackColor = SystemColors.Control;
                    break;
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// The thumbnail strip is 56 + 24 = 80 pixels tall, room for one unwrapped row, and
        /// AutoScroll adds a sideways scroll bar once the row outgrows the width.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblDirectory = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.pbImages = new System.Windows.Forms.ProgressBar();
            this.lblPerformance = new System.Windows.Forms.Label();
            this.pnlThumbnails = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // lblDirectory
            // 
            this.lblDirectory.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblDirectory.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
            this.lblDirectory.Name = "lblDirectory";
            this.lblDirectory.Size = new System.Drawing.Size(800, 18);
            // 
            // pbImages
            // 
            this.pbImages.Dock = System.Windows.Forms.DockStyle.Top;
            this.pbImages.Name = "pbImages";
            this.pbImages.Size = new System.Drawing.Size(800, 12);
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblStatus.Name = "lblStatus";
            // 
            // lblPerformance
            // 
            this.lblPerformance.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblPerformance.Name = "lblPerformance";
            this.lblPerformance.Size = new System.Drawing.Size(420, 40);
            this.lblPerformance.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // pnlThumbnails
            // 
            this.pnlThumbnails.AutoScroll = true;
            this.pnlThumbnails.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlThumbnails.Name = "pnlThumbnails";
            this.pnlThumbnails.Size = new System.Drawing.Size(800, _ThumbnailSize + 24);
            this.pnlThumbnails.WrapContents = false;
            // 
            // EngineStatusDisplay
            // 
            // Docking runs from the last control added to the first, so the fill comes first.
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblPerformance);
            this.Controls.Add(this.pbImages);
            this.Controls.Add(this.lblDirectory);
            this.Controls.Add(this.pnlThumbnails);
            this.Name = "EngineStatusDisplay";
            this.Size = new System.Drawing.Size(800, 170);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
