using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.EpubKit;

namespace TELTATRO.EpubExplorerKit
{
    public partial class NewChapterDialog : Dialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null unless the designer adds non-control components.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mOK = new System.Windows.Forms.Button();
            this.mCancel = new System.Windows.Forms.Button();
            this.mLabel = new System.Windows.Forms.Label();
            this.mName = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mOK
            // 
            this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOK.Location = new System.Drawing.Point(257, 107);
            this.mOK.Name = "mOK";
            this.mOK.Size = new System.Drawing.Size(75, 23);
            this.mOK.TabIndex = 2;
            this.mOK.Text = "OK";
            // 
            // mCancel
            // 
            this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancel.Location = new System.Drawing.Point(339, 107);
            this.mCancel.Name = "mCancel";
            this.mCancel.Size = new System.Drawing.Size(75, 23);
            this.mCancel.TabIndex = 3;
            this.mCancel.Text = "Cancel";
            // 
            // mLabel
            // 
            this.mLabel.AutoSize = true;
            this.mLabel.Location = new System.Drawing.Point(13, 13);
            this.mLabel.Name = "mLabel";
            this.mLabel.Size = new System.Drawing.Size(174, 13);
            this.mLabel.TabIndex = 0;
            this.mLabel.Text = "Enter the name for the new chapter";
            // 
            // mName
            // 
            this.mName.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mName.Location = new System.Drawing.Point(14, 38);
            this.mName.Name = "mName";
            this.mName.Size = new System.Drawing.Size(400, 20);
            this.mName.TabIndex = 1;
            // 
            // NewChapterDialog
            // 
            this.AcceptButton = this.mOK;
            this.CancelButton = this.mCancel;
            this.ClientSize = new System.Drawing.Size(426, 142);
            this.Controls.Add(this.mName);
            this.Controls.Add(this.mLabel);
            this.Controls.Add(this.mCancel);
            this.Controls.Add(this.mOK);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(239, 142);
            this.Name = "NewChapterDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "New Chapter";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Texts set here are overridden by localized strings at runtime.
        /// </summary>
        private System.Windows.Forms.Button mOK;
        private System.Windows.Forms.Button mCancel;
        private System.Windows.Forms.Label mLabel;
        /// <summary>
        /// Holds the chapter file name; it is prefilled from StringResult and written back to it on
        /// accept.
        /// </summary>
        private System.Windows.Forms.TextBox mName;
    }
}
