/*
 * Lets the user pick one file of each configuration kind and a DaVinci command, then starts a run
 * over the directories queued in the grid. The command box follows the chosen options file and is
 * refreshed each time that choice changes. Start takes the options file's settings and overrides
 * the three configuration paths, the command and the directory list. It then validates the result
 * and opens the status window with a GUI monitor and a command-line monitor on one new controller.
 * UpdateQueueItems copies each directory's results back into the grid by name.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GarvoVo.DaVinci;
using GarvoVo.DaVinci.GUI;

namespace TMSBGUI
{
    /// <summary>
    /// Chooses the configuration files, the DaVinci command and the input directories, and starts
    /// a run in the processing status window.
    /// </summary>
    public class frmMain : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TabControl tcConfigurations;
        private TMSBConfigurationSelector cfgInput;
        private TMSBConfigurationSelector cfgProcessing;
        private TMSBConfigurationSelector cfgOutput;
        private TMSBConfigurationSelector cfgExecutionOptions;
        private ProcessableItemQueueGrid pqgQueue;
        private System.Windows.Forms.Panel pnlStart;
        private System.Windows.Forms.Label lblDaVinciCommand;
        private System.Windows.Forms.TextBox txtDaVinciCommand;
        private System.Windows.Forms.Button btnStart;

        public frmMain()
        {
            InitializeComponent();
            cfgInput = AddSelector("Input", TMSBConfigurationFileType.Input);
            cfgProcessing = AddSelector("Processing", TMSBConfigurationFileType.Processing);
            cfgOutput = AddSelector("Output", TMSBConfigurationFileType.Output);
            cfgExecutionOptions = AddSelector("Execution Options", TMSBConfigurationFileType.ExecutionOptions);
            cfgExecutionOptions.SetDropdownEventHandler(new EventHandler(cfgExecutionOptions_Changed));
            // AddSelector selected the first options file before this handler was attached, so the
            // handler is called once by hand to fill the command box for that first choice.
            cfgExecutionOptions_Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds a tab listing one type of configuration file, with the first file selected.
        /// </summary>
        protected TMSBConfigurationSelector AddSelector(string title, TMSBConfigurationFileType fileType)
        {
            // The file type is set before ConfigFiles is read, so the list holds files of that
            // kind; when there are none, nothing is selected here. Tabs appear in the order the
            // constructor adds them.
            TMSBConfigurationSelector selector = new TMSBConfigurationSelector();
            selector.Dock = DockStyle.Fill;
            selector.ConfigFileType = fileType;
            if (selector.ConfigFiles.Length > 0)
            {
                selector.SetSelectedItemByFilePath(selector.ConfigFiles[0].FilePath);
            }
            TabPage page = new TabPage(title);
            page.Controls.Add(selector);
            tcConfigurations.TabPages.Add(page);
            return selector;
        }

        protected static string GetFilePath(TMSBConfigurationSelector selector)
        {
            // Gives an empty string rather than null when no file is selected, so the result can
            // be assigned straight to a path setting.
            return selector.CurrentConfigFile == null ? "" : selector.CurrentConfigFile.FilePath;
        }

        /// <summary>
        /// The options file is read for the settings this window does not show.
        /// </summary>
        protected TMSBEngineControllerConfiguration GetExecutionOptions()
        {
            // Without an options file, a new configuration with its own defaults is used;
            // otherwise the file is read again on every call.
            if (cfgExecutionOptions.CurrentConfigFile == null)
            {
                return new TMSBEngineControllerConfiguration();
            }
            return new TMSBEngineControllerConfigurationFile(GetFilePath(cfgExecutionOptions)).EngineControllerConfig;
        }

        private void cfgExecutionOptions_Changed(object sender, EventArgs e)
        {
            string command = GetExecutionOptions().DaVinciCommand;
            // An empty command leaves the box unchanged, so a command the user typed survives
            // switching to an options file that names none.
            if (command != "")
            {
                txtDaVinciCommand.Text = command;
            }
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            TMSBEngineControllerConfiguration config;
            try
            {
                // Everything from reading the options file through CheckRequiredValues sits in one
                // try, so any failure is shown in a message box and no controller or window is
                // created.
                config = GetExecutionOptions();
                config.InputConfigFilePath = GetFilePath(cfgInput);
                config.ProcessingConfigFilePath = GetFilePath(cfgProcessing);
                config.OutputConfigFilePath = GetFilePath(cfgOutput);
                // The tab selections and the text box replace whatever the options file held for
                // these settings.
                config.DaVinciCommand = txtDaVinciCommand.Text.Trim();
                // The options file turns the log on by naming a log file.
                config.WriteOutputToLogFile = config.LogFilePath != "";
                ArrayList directories = new ArrayList();
                foreach (ProcessableItem item in pqgQueue.Items)
                {
                    directories.Add(item.Name);
                }
                config.InputDirectories = (string[])directories.ToArray(typeof(string));
                config.CheckRequiredValues();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Unable To Start Processing", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            TMSBEngineController controller = new TMSBEngineController(config);
            TMSBGUIEngineMonitor monitor = new TMSBGUIEngineMonitor(controller, config.OutputLevel);
            TMSBCommandLineEngineMonitor clMonitor = new TMSBCommandLineEngineMonitor(controller, config.OutputLevel);
            // The status window starts the processing itself.
            new frmProcessingStatus(this, monitor, clMonitor).Show();
        }

        /// <summary>
        /// Shows the result of each directory of a finished run in this window's queue.
        /// </summary>
        public void UpdateQueueItems(ProcessableItemCollection items)
        {
            foreach (ProcessableItem item in items)
            {
                // Items are matched by Name; a result for a directory that is no longer in the
                // queue is skipped.
                ProcessableItem queueItem = pqgQueue.Items[item.Name];
                if (queueItem != null)
                {
                    queueItem.Status = item.Status;
                    queueItem.SuccessCount = item.SuccessCount;
                    queueItem.FailureCount = item.FailureCount;
                    queueItem.Information = item.Information;
                }
            }
            pqgQueue.ForceQueueUpdate();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The queue grid is added first, and the docked panel and tabs after it. WinForms docks
        /// the last-added controls first, so the tabs take the top, the panel takes the bottom, and
        /// the grid fills what remains.
        /// </summary>
        private void InitializeComponent()
        {
            this.tcConfigurations = new System.Windows.Forms.TabControl();
            this.pqgQueue = new GarvoVo.DaVinci.GUI.ProcessableItemQueueGrid();
            this.pnlStart = new System.Windows.Forms.Panel();
            this.lblDaVinciCommand = new System.Windows.Forms.Label();
            this.txtDaVinciCommand = new System.Windows.Forms.TextBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.pnlStart.SuspendLayout();
            this.SuspendLayout();
            // 
            // tcConfigurations
            // 
            this.tcConfigurations.Dock = System.Windows.Forms.DockStyle.Top;
            this.tcConfigurations.Name = "tcConfigurations";
            this.tcConfigurations.Size = new System.Drawing.Size(1000, 350);
            // 
            // pqgQueue
            // 
            this.pqgQueue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pqgQueue.Name = "pqgQueue";
            this.pqgQueue.EnableDragAndDrop = true;
            // 
            // pnlStart
            // 
            this.pnlStart.Controls.Add(this.lblDaVinciCommand);
            this.pnlStart.Controls.Add(this.txtDaVinciCommand);
            this.pnlStart.Controls.Add(this.btnStart);
            this.pnlStart.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlStart.Name = "pnlStart";
            this.pnlStart.Size = new System.Drawing.Size(1000, 38);
            // 
            // lblDaVinciCommand
            // 
            this.lblDaVinciCommand.Location = new System.Drawing.Point(6, 12);
            this.lblDaVinciCommand.Name = "lblDaVinciCommand";
            this.lblDaVinciCommand.Size = new System.Drawing.Size(110, 16);
            this.lblDaVinciCommand.Text = "DaVinci Command";
            // 
            // txtDaVinciCommand
            // 
            this.txtDaVinciCommand.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDaVinciCommand.Location = new System.Drawing.Point(120, 9);
            this.txtDaVinciCommand.Name = "txtDaVinciCommand";
            this.txtDaVinciCommand.Size = new System.Drawing.Size(748, 20);
            // 
            // btnStart
            // 
            this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            this.btnStart.Location = new System.Drawing.Point(874, 7);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(120, 23);
            this.btnStart.Text = "Start";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // frmMain
            // 
            this.ClientSize = new System.Drawing.Size(1000, 640);
            this.Controls.Add(this.pqgQueue);
            this.Controls.Add(this.pnlStart);
            this.Controls.Add(this.tcConfigurations);
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TMSB";
            this.pnlStart.ResumeLayout(false);
            this.pnlStart.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
