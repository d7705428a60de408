/*
 * Shows the errors of a run as read-only, unwrapped text. The groups are sorted, and each one has
 * a header line for its directory, its messages indented by a tab, and a blank line after it.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using GarvoVo.Utility;

namespace TMSBGUI
{
    /// <summary>
    /// Lists the error messages collected during a run, grouped by directory.
    /// </summary>
    public class frmErrorSummary : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox txtErrors;

        /// <summary>
        /// Takes the KeyedMessageList of each directory, and lists the directories in key order.
        /// </summary>
        public frmErrorSummary(ArrayList errorMessages)
        {
            InitializeComponent();
            // Sorting a copy leaves the caller's list in its own order. Sort compares the elements
            // themselves, so each must be comparable, and the foreach below throws on any element
            // that is not a KeyedMessageList.
            ArrayList sorted = new ArrayList(errorMessages);
            sorted.Sort();
            StringBuilder text = new StringBuilder();
            foreach (KeyedMessageList list in sorted)
            {
                text.Append("Directory '" + list.KeyName + "':" + Environment.NewLine);
                foreach (string message in list.Messages)
                {
                    text.Append("\t" + message + Environment.NewLine);
                }
                text.Append(Environment.NewLine);
            }
            txtErrors.Text = text.ToString();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.txtErrors = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // txtErrors
            // 
            this.txtErrors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtErrors.Multiline = true;
            this.txtErrors.Name = "txtErrors";
            this.txtErrors.ReadOnly = true;
            this.txtErrors.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtErrors.WordWrap = false;
            // 
            // frmErrorSummary
            // 
            this.ClientSize = new System.Drawing.Size(800, 400);
            this.Controls.Add(this.txtErrors);
            this.Name = "frmErrorSummary";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Error Summary - The Mirror's Surface Breaks";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
