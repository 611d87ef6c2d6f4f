/*
 * Shows a fixed-size, centred dialog with the program name and Application.ProductVersion on one
 * label; the OK button, which is also the AcceptButton so Enter presses it, closes the dialog.
 */
using System;
using System.Windows.Forms;

namespace Speech2Music
{
    /// <summary>
    /// The About box: the program's name, its version and an OK button that closes it.
    /// </summary>
    public class About : Form
    {
        private System.Windows.Forms.Label namelbl;
        private System.Windows.Forms.Button okbtn;

        public About()
        {
            InitializeComponent();
        }

        private void okbtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.namelbl = new System.Windows.Forms.Label();
            this.okbtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // namelbl
            // 
            this.namelbl.AutoSize = true;
            this.namelbl.Location = new System.Drawing.Point(12, 12);
            this.namelbl.Name = "namelbl";
            this.namelbl.Text = "Speech to Music" + Environment.NewLine + "Version " + Application.ProductVersion;
            // 
            // okbtn
            // 
            this.okbtn.Location = new System.Drawing.Point(197, 58);
            this.okbtn.Name = "okbtn";
            this.okbtn.Size = new System.Drawing.Size(75, 23);
            this.okbtn.Text = "OK";
            this.okbtn.Click += new System.EventHandler(this.okbtn_Click);
            // 
            // About
            // 
            this.AcceptButton = this.okbtn;
            this.ClientSize = new System.Drawing.Size(284, 93);
            this.Controls.Add(this.namelbl);
            this.Controls.Add(this.okbtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About Speech to Music";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
