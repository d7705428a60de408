/*
 * A Windows Forms control lets the user pick one configuration file of a chosen type from a
 * drop-down list and shows that file's description, warnings, path, author and local-time
 * timestamps, with a button that exports the file as XML. Setting ConfigFileType reloads the list
 * through PopulateDropDown, which sorts the files and tries to reselect the file that was chosen
 * before. Choosing an item sets CurrentConfigFile, whose setter calls UpdateControls to refresh
 * the text boxes. Item indexes in the drop-down match positions in the ConfigFiles array. One
 * extra SelectedIndexChanged handler can be attached from outside, and it is detached on Dispose.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GarvoVo.DaVinci;

namespace TMSBGUI
{
  public class TMSBConfigurationSelector : System.Windows.Forms.UserControl
  {
    protected TMSBConfigurationFileType _ConfigFileType;
    /// <summary>
    /// Kept in the same sorted order as the drop-down items, so a drop-down index selects directly
    /// into this array.
    /// </summary>
    protected TMSBConfigurationFile[] _ConfigFiles;
    protected TMSBConfigurationFile _CurrentConfigFile;
    /// <summary>
    /// Shown on a new line below the file's description; it is empty by default, so then only the
    /// description and a trailing newline appear.
    /// </summary>
    protected string _DescriptionAppendText;
    /// <summary>
    /// Remembers the one outside handler attached through SetDropdownEventHandler, so that it can
    /// later be detached.
    /// </summary>
    protected EventHandler _DropdownChangedEventHandler;

    public TMSBConfigurationFileType ConfigFileType
    {
      get {return _ConfigFileType;}
      set
      {
        // The backing field is set before the reload, because PopulateDropDown reads
        // ConfigFileType to choose which files to fetch.
        _ConfigFileType = value;
        this.PopulateDropDown();
      }
    }

    public TMSBConfigurationFile[] ConfigFiles
    {
      get {return _ConfigFiles;}

      set
      {
        _ConfigFiles = value;
        this.UpdateControls();
      }
    }
    
    public TMSBConfigurationFile CurrentConfigFile
    {
      get {return _CurrentConfigFile;}
      set
      {
        _CurrentConfigFile = value;
        this.UpdateControls();
      }
    }

    public string DescriptionAppendText
    {
      get {return _DescriptionAppendText;}
      set
      {
        _DescriptionAppendText = value;

        // With no file selected, the text boxes stay blank; the new text appears on the next
        // selection.
        if (_CurrentConfigFile != null)
        {
          this.UpdateControls();
        }
      }
    }

    private System.Windows.Forms.ComboBox cbConfigFiles;
    private System.Windows.Forms.Panel pnlControls;
    private System.Windows.Forms.GroupBox gbDescription;
    private System.Windows.Forms.GroupBox gbWarnings;
    private System.Windows.Forms.TextBox txtWarnings;
    private System.Windows.Forms.GroupBox gbAbout;
    private System.Windows.Forms.Label lblLastModified;
    private System.Windows.Forms.Label lblCreated;
    private System.Windows.Forms.TextBox txtAuthor;
    private System.Windows.Forms.Label lblAuthor;
    private System.Windows.Forms.TextBox txtFileName;
    private System.Windows.Forms.Label lblFile;
    private System.Windows.Forms.TextBox txtLastModified;
    private System.Windows.Forms.TextBox txtCreated;
    private System.Windows.Forms.TextBox txtDescription;
    private System.Windows.Forms.Button btnExportXML;
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    public TMSBConfigurationSelector()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      // These fields are set directly rather than through the properties, so nothing loads at
      // construction; the list stays empty until ConfigFileType is set or PopulateDropDown is
      // called.
      _DescriptionAppendText = "";
      _ConfigFileType = TMSBConfigurationFileType.ExecutionOptions;
    }

    /// <summary>
    /// With no selection, every field is cleared and export is disabled; otherwise the fields are
    /// filled from the current file, and its timestamps are converted to local time and formatted
    /// by GetDateString.
    /// </summary>
    public void UpdateControls()
    {
      if (this.CurrentConfigFile == null)
      {
        this.txtDescription.Text = "";
        this.txtWarnings.Text = "";
        this.txtFileName.Text ="";
        this.txtAuthor.Text ="";
        this.txtCreated.Text = "";
        this.txtLastModified.Text = "";
        this.btnExportXML.Enabled = false;
      }
      else
      {
        this.txtDescription.Text = 
          this.CurrentConfigFile.Description 
          + Environment.NewLine 
          + this.DescriptionAppendText;
        this.txtWarnings.Text = this.CurrentConfigFile.Warnings;
        this.txtFileName.Text = this.CurrentConfigFile.FilePath;
        this.txtAuthor.Text = this.CurrentConfigFile.Author;
        this.txtCreated.Text = GetDateString(this.CurrentConfigFile.Created.ToLocalTime());
        this.txtLastModified.Text = GetDateString(
          this.CurrentConfigFile.LastModified.ToLocalTime());
        this.btnExportXML.Enabled = true;
      }

    }

    public void PopulateDropDown()
    {
      // The path is captured before the list is replaced so the same file can be reselected
      // afterwards; an empty string means there is nothing to restore.
      string currentConfigFilePath = "";
      if (this.CurrentConfigFile != null)
      {
        currentConfigFilePath = this.CurrentConfigFile.FilePath;
      }

      this._ConfigFiles = TMSBConfigurationFile.GetConfigurationFiles(
        false, this.ConfigFileType);
      // Items are added after sorting, so index i in the drop-down and in _ConfigFiles refer to
      // the same file.
      Array.Sort(this._ConfigFiles);

      this.cbConfigFiles.Items.Clear();
      foreach (TMSBConfigurationFile Config in this.ConfigFiles)
      {
        this.cbConfigFiles.Items.Add(Config.Name);
      }

      // CurrentConfigFile still refers to the object from the previous list at this point.
      this.UpdateControls();
      
      if (currentConfigFilePath != "")
      {
        try
        {
          // If the path is not in the new list, the index is -1 and nothing is selected; any
          // exception is swallowed so that a reload never fails on reselection.
          SetSelectedItemByFilePath(currentConfigFilePath);
        }
        catch (Exception) {}
      }
    }

    /// <summary>
    /// Builds the year, month and day, then " @ " and a 24-hour time; the {0:00} format pads to two
    /// digits, so month 3, hour 9 and minute 5 become "03", "09" and "05".
    /// </summary>
    protected string GetDateString(DateTime dt)
    {
      StringBuilder strDateString = new StringBuilder();
      strDateString.Append(dt.Year.ToString());
      strDateString.Append("-");
      strDateString.Append(String.Format("{0:00}", dt.Month));
      strDateString.Append("-");
      strDateString.Append(String.Format("{0:00}", dt.Day));
      strDateString.Append(" @ ");
      strDateString.Append(String.Format("{0:00}", dt.Hour));
      strDateString.Append(":");
      strDateString.Append(String.Format("{0:00}", dt.Minute));
      strDateString.Append(":");
      strDateString.Append(String.Format("{0:00}", dt.Second));

      return strDateString.ToString();
    }

    private void cbConfigFiles_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      int selectedIndex = this.cbConfigFiles.SelectedIndex;
      // Rejects -1 (no selection) and any index that the ConfigFiles array does not cover.
      if (selectedIndex >= 0 && selectedIndex < this.ConfigFiles.Length)
      {
        this.CurrentConfigFile = this.ConfigFiles[this.cbConfigFiles.SelectedIndex];
      }
      else
      {
        this.CurrentConfigFile = null;
      }
    }

    /// <summary>
    /// Setting the index raises SelectedIndexChanged, which updates CurrentConfigFile; a path that
    /// is not found gives -1 and clears the selection.
    /// </summary>
    public void SetSelectedItemByFilePath(string configFilePath)
    {
      this.cbConfigFiles.SelectedIndex = GetIndexByFilePath(configFilePath);
    }

    public void SetSelectedItemByFileName(string configFileName)
    {
      this.cbConfigFiles.SelectedIndex = GetIndexByFileName(configFileName);
    }

    /// <summary>
    /// Linear search that returns the first file whose path is exactly equal to the argument
    /// (case-sensitive), or -1 if none matches.
    /// </summary>
    public int GetIndexByFilePath(string configFilePath)
    {
      for (int i = 0; i < ConfigFiles.Length; i++)
      {
        if (ConfigFiles[i].FilePath == configFilePath)
          return i;
      }
      return -1;
    }

    /// <summary>
    /// Matches on the display name shown in the drop-down, using the same first-match and -1 rules.
    /// </summary>
    public int GetIndexByFileName(string configFileName)
    {
      for (int i = 0; i < ConfigFiles.Length; i++)
      {
        if (ConfigFiles[i].Name == configFileName)
          return i;
      }
      return -1;
    }

    public void SetDropdownEventHandler(EventHandler newHandler)
    {
      // Removing the previous handler first keeps at most one outside handler attached; the
      // control's own handler comes earlier in the subscription order, so CurrentConfigFile is
      // already updated when the outside handler runs.
      RemoveDropdownEventHandler();
      
      this._DropdownChangedEventHandler = newHandler;
      this.cbConfigFiles.SelectedIndexChanged += newHandler;
    }

    public void RemoveDropdownEventHandler()
    {
      if (this._DropdownChangedEventHandler != null)
      {
        this.cbConfigFiles.SelectedIndexChanged 
          -= this._DropdownChangedEventHandler;
        this._DropdownChangedEventHandler = null;
      }
    }

    private void btnExportXML_Click(object sender, System.EventArgs e)
    {
      ExportXML();
    }

    public void ExportXML()
    {
      // Does nothing when no file is selected.
      if (this.CurrentConfigFile != null)
      {
        SaveFileDialog dlgSave = new SaveFileDialog();
        dlgSave.AddExtension = true;
        dlgSave.OverwritePrompt = true;
        dlgSave.CheckPathExists = true;
        dlgSave.DefaultExt = "xml";
        dlgSave.Filter = 
          "XML Files (*.xml)|*.xml|All Files (*.*)|*.*";
        // The save dialog proposes the current file's name and starts in the personal
        // configuration directory.
        dlgSave.FileName = Path.GetFileName(this.CurrentConfigFile.FilePath);
        dlgSave.InitialDirectory = 
          TMSBConfigurationFile.GetPersonalConfigDirectoryName();
        dlgSave.Title = "Export Configuration As XML";

        DialogResult result = dlgSave.ShowDialog();

        if (result == DialogResult.OK)
        {
          try
          {
            // The content is read by file name through GetConfigurationStream and written as
            // UTF-16 text; FileMode.Create replaces any existing file once the overwrite prompt
            // has been accepted.
            TMSBConfigurationFile configFile = new TMSBConfigurationFile();
            // Each is closed even when the copy fails, the writer first so its buffered text is
            // flushed before the file stream closes.
            using (Stream configFileStream = configFile.GetConfigurationStream(
              Path.GetFileName(this.CurrentConfigFile.FilePath)))
            using (StreamReader fileReader = 
              new StreamReader(
              configFileStream, Encoding.Unicode))
            using (FileStream outFileStream = 
              new FileStream(
              dlgSave.FileName, FileMode.Create, FileAccess.Write))
            using (StreamWriter fileWriter = 
              new StreamWriter(outFileStream, Encoding.Unicode))
            {
              // The whole file is read into a single string before it is written.
              fileWriter.Write(fileReader.ReadToEnd());
            }
          }
          catch (Exception ex)
          {
            // Failures while opening, reading or writing are reported to the user instead of
            // propagating out of the click handler.
            MessageBox.Show("An error occurred while exporting the file: '" 
              + ex.Message + "'", "Export Error", MessageBoxButtons.OK, 
              MessageBoxIcon.Error);
          }
        }
      }
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null )
      {
        components.Dispose();
      }

      // Detaches the outside handler whether or not disposing is true.
      RemoveDropdownEventHandler();
      base.Dispose( disposing );
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.cbConfigFiles = new System.Windows.Forms.ComboBox();
      this.pnlControls = new System.Windows.Forms.Panel();
      this.gbDescription = new System.Windows.Forms.GroupBox();
      this.txtDescription = new System.Windows.Forms.TextBox();
      this.gbWarnings = new System.Windows.Forms.GroupBox();
      this.txtWarnings = new System.Windows.Forms.TextBox();
      this.gbAbout = new System.Windows.Forms.GroupBox();
      this.txtLastModified = new System.Windows.Forms.TextBox();
      this.txtCreated = new System.Windows.Forms.TextBox();
      this.lblLastModified = new System.Windows.Forms.Label();
      this.lblCreated = new System.Windows.Forms.Label();
      this.txtAuthor = new System.Windows.Forms.TextBox();
      this.lblAuthor = new System.Windows.Forms.Label();
      this.txtFileName = new System.Windows.Forms.TextBox();
      this.lblFile = new System.Windows.Forms.Label();
      this.btnExportXML = new System.Windows.Forms.Button();
      this.pnlControls.SuspendLayout();
      this.gbDescription.SuspendLayout();
      this.gbWarnings.SuspendLayout();
      this.gbAbout.SuspendLayout();
      this.SuspendLayout();
      // 
      // cbConfigFiles
      // 
      this.cbConfigFiles.Anchor = 
        ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
      this.cbConfigFiles.DropDownStyle = 
        System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbConfigFiles.FormattingEnabled = true;
      this.cbConfigFiles.Location = new System.Drawing.Point(9, 6);
      this.cbConfigFiles.Name = "cbConfigFiles";
      this.cbConfigFiles.Size = new System.Drawing.Size(731, 21);
      this.cbConfigFiles.TabIndex = 1;
      this.cbConfigFiles.SelectedIndexChanged += 
        new System.EventHandler(this.cbConfigFiles_SelectedIndexChanged);
      // 
      // pnlControls
      // 
      this.pnlControls.Controls.Add(this.btnExportXML);
      this.pnlControls.Controls.Add(this.cbConfigFiles);
      this.pnlControls.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlControls.Location = new System.Drawing.Point(0, 0);
      this.pnlControls.Name = "pnlControls";
      this.pnlControls.Size = new System.Drawing.Size(843, 33);
      this.pnlControls.TabIndex = 4;
      // 
      // gbDescription
      // 
      this.gbDescription.Controls.Add(this.txtDescription);
      this.gbDescription.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gbDescription.Location = new System.Drawing.Point(0, 33);
      this.gbDescription.Name = "gbDescription";
      this.gbDescription.Size = new System.Drawing.Size(843, 93);
      this.gbDescription.TabIndex = 5;
      this.gbDescription.TabStop = false;
      this.gbDescription.Text = "Description";
      // 
      // txtDescription
      // 
      this.txtDescription.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtDescription.Location = new System.Drawing.Point(3, 16);
      this.txtDescription.Multiline = true;
      this.txtDescription.Name = "txtDescription";
      this.txtDescription.ReadOnly = true;
      this.txtDescription.ScrollBars = 
        System.Windows.Forms.ScrollBars.Vertical;
      this.txtDescription.Size = new System.Drawing.Size(837, 74);
      this.txtDescription.TabIndex = 0;
      this.txtDescription.Text = "Description text.";
      // 
      // gbWarnings
      // 
      this.gbWarnings.Controls.Add(this.txtWarnings);
      this.gbWarnings.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.gbWarnings.Location = new System.Drawing.Point(0, 126);
      this.gbWarnings.Name = "gbWarnings";
      this.gbWarnings.Size = new System.Drawing.Size(843, 69);
      this.gbWarnings.TabIndex = 6;
      this.gbWarnings.TabStop = false;
      this.gbWarnings.Text = "Warnings";
      // 
      // txtWarnings
      // 
      this.txtWarnings.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtWarnings.Font = 
        new System.Drawing.Font(
        "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, 
        System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.txtWarnings.ForeColor = System.Drawing.SystemColors.WindowText;
      this.txtWarnings.Location = new System.Drawing.Point(3, 16);
      this.txtWarnings.Multiline = true;
      this.txtWarnings.Name = "txtWarnings";
      this.txtWarnings.ReadOnly = true;
      this.txtWarnings.ScrollBars = 
        System.Windows.Forms.ScrollBars.Vertical;
      this.txtWarnings.Size = new System.Drawing.Size(837, 50);
      this.txtWarnings.TabIndex = 0;
      this.txtWarnings.Text = "Warning text.";
      // 
      // gbAbout
      // 
      this.gbAbout.Controls.Add(this.txtLastModified);
      this.gbAbout.Controls.Add(this.txtCreated);
      this.gbAbout.Controls.Add(this.lblLastModified);
      this.gbAbout.Controls.Add(this.lblCreated);
      this.gbAbout.Controls.Add(this.txtAuthor);
      this.gbAbout.Controls.Add(this.lblAuthor);
      this.gbAbout.Controls.Add(this.txtFileName);
      this.gbAbout.Controls.Add(this.lblFile);
      this.gbAbout.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.gbAbout.Location = new System.Drawing.Point(0, 195);
      this.gbAbout.Name = "gbAbout";
      this.gbAbout.Size = new System.Drawing.Size(843, 126);
      this.gbAbout.TabIndex = 7;
      this.gbAbout.TabStop = false;
      this.gbAbout.Text = "About";
      // 
      // txtLastModified
      // 
      this.txtLastModified.Location = new System.Drawing.Point(112, 96);
      this.txtLastModified.Name = "txtLastModified";
      this.txtLastModified.ReadOnly = true;
      this.txtLastModified.Size = new System.Drawing.Size(200, 20);
      this.txtLastModified.TabIndex = 7;
      // 
      // txtCreated
      // 
      this.txtCreated.Location = new System.Drawing.Point(112, 70);
      this.txtCreated.Name = "txtCreated";
      this.txtCreated.ReadOnly = true;
      this.txtCreated.Size = new System.Drawing.Size(200, 20);
      this.txtCreated.TabIndex = 6;
      // 
      // lblLastModified
      // 
      this.lblLastModified.AutoSize = true;
      this.lblLastModified.Location = new System.Drawing.Point(36, 99);
      this.lblLastModified.Name = "lblLastModified";
      this.lblLastModified.Size = new System.Drawing.Size(70, 13);
      this.lblLastModified.TabIndex = 5;
      this.lblLastModified.Text = "Last Modified";
      this.lblLastModified.TextAlign = 
        System.Drawing.ContentAlignment.MiddleRight;
      // 
      // lblCreated
      // 
      this.lblCreated.AutoSize = true;
      this.lblCreated.Location = new System.Drawing.Point(62, 73);
      this.lblCreated.Name = "lblCreated";
      this.lblCreated.Size = new System.Drawing.Size(44, 13);
      this.lblCreated.TabIndex = 4;
      this.lblCreated.Text = "Created";
      this.lblCreated.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // txtAuthor
      // 
      this.txtAuthor.Location = new System.Drawing.Point(112, 43);
      this.txtAuthor.Name = "txtAuthor";
      this.txtAuthor.ReadOnly = true;
      this.txtAuthor.Size = new System.Drawing.Size(706, 20);
      this.txtAuthor.TabIndex = 3;
      // 
      // lblAuthor
      // 
      this.lblAuthor.AutoSize = true;
      this.lblAuthor.Location = new System.Drawing.Point(68, 46);
      this.lblAuthor.Name = "lblAuthor";
      this.lblAuthor.Size = new System.Drawing.Size(38, 13);
      this.lblAuthor.TabIndex = 2;
      this.lblAuthor.Text = "Author";
      this.lblAuthor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // txtFileName
      // 
      this.txtFileName.Location = new System.Drawing.Point(112, 17);
      this.txtFileName.Name = "txtFileName";
      this.txtFileName.ReadOnly = true;
      this.txtFileName.Size = new System.Drawing.Size(706, 20);
      this.txtFileName.TabIndex = 1;
      // 
      // lblFile
      // 
      this.lblFile.AutoSize = true;
      this.lblFile.Location = new System.Drawing.Point(83, 20);
      this.lblFile.Name = "lblFile";
      this.lblFile.Size = new System.Drawing.Size(23, 13);
      this.lblFile.TabIndex = 0;
      this.lblFile.Text = "File";
      this.lblFile.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // btnExportXML
      // 
      this.btnExportXML.Location = new System.Drawing.Point(747, 5);
      this.btnExportXML.Name = "btnExportXML";
      this.btnExportXML.Size = new System.Drawing.Size(75, 23);
      this.btnExportXML.TabIndex = 2;
      this.btnExportXML.Text = "Export XML";
      this.btnExportXML.UseVisualStyleBackColor = true;
      this.btnExportXML.Click += 
        new System.EventHandler(this.btnExportXML_Click);
      // 
      // TMSBConfigurationSelector
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.gbDescription);
      this.Controls.Add(this.gbWarnings);
      this.Controls.Add(this.gbAbout);
      this.Controls.Add(this.pnlControls);
      this.Name = "TMSBConfigurationSelector";
      this.Size = new System.Drawing.Size(843, 321);
      this.pnlControls.ResumeLayout(false);
      this.gbDescription.ResumeLayout(false);
      this.gbDescription.PerformLayout();
      this.gbWarnings.ResumeLayout(false);
      this.gbWarnings.PerformLayout();
      this.gbAbout.ResumeLayout(false);
      this.gbAbout.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
