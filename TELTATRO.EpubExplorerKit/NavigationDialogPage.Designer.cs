using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.EpubKit;

namespace TELTATRO.EpubExplorerKit
{
    public partial class NavigationDialogPage : Dialog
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
            // components stays null unless the designer adds non-control components, so the null
            // check is required before disposing it.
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
            this.mEdit = new System.Windows.Forms.Button();
            this.mEditText = new System.Windows.Forms.Button();
            this.mNew = new System.Windows.Forms.Button();
            this.mDown = new System.Windows.Forms.Button();
            this.mUp = new System.Windows.Forms.Button();
            this.mLeft = new System.Windows.Forms.Button();
            this.mRight = new System.Windows.Forms.Button();
            this.mTree = new TELTATRO.AppKit.CustomTreeView();
            this.mPick = new System.Windows.Forms.Button();
            this.mRemove = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mEdit
            // 
            this.mEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mEdit.Location = new System.Drawing.Point(12, 207);
            this.mEdit.Name = "mEdit";
            this.mEdit.Size = new System.Drawing.Size(83, 21);
            this.mEdit.TabIndex = 9;
            this.mEdit.Text = "Open";
            // 
            // mEditText
            // 
            this.mEditText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mEditText.Location = new System.Drawing.Point(101, 207);
            this.mEditText.Name = "mEditText";
            this.mEditText.Size = new System.Drawing.Size(83, 21);
            this.mEditText.TabIndex = 11;
            this.mEditText.Text = "Open as Text";
            // 
            // mNew
            // 
            this.mNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mNew.Location = new System.Drawing.Point(322, 120);
            this.mNew.Name = "mNew";
            this.mNew.Size = new System.Drawing.Size(83, 21);
            this.mNew.TabIndex = 17;
            this.mNew.Text = "New...";
            // 
            // mDown
            // 
            this.mDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mDown.Location = new System.Drawing.Point(323, 40);
            this.mDown.Name = "mDown";
            this.mDown.Size = new System.Drawing.Size(83, 21);
            this.mDown.TabIndex = 16;
            this.mDown.Text = "Down";
            // 
            // mUp
            // 
            this.mUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mUp.Location = new System.Drawing.Point(323, 13);
            this.mUp.Name = "mUp";
            this.mUp.Size = new System.Drawing.Size(83, 21);
            this.mUp.TabIndex = 15;
            this.mUp.Text = "Up";
            // 
            // mLeft
            // 
            this.mLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mLeft.Location = new System.Drawing.Point(323, 79);
            this.mLeft.Name = "mLeft";
            this.mLeft.Size = new System.Drawing.Size(38, 21);
            this.mLeft.TabIndex = 18;
            this.mLeft.Text = "<<";
            // 
            // mRight
            // 
            this.mRight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mRight.Location = new System.Drawing.Point(367, 79);
            this.mRight.Name = "mRight";
            this.mRight.Size = new System.Drawing.Size(38, 21);
            this.mRight.TabIndex = 19;
            this.mRight.Text = ">>";
            // 
            // mTree
            // 
            this.mTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mTree.HideSelection = false;
            this.mTree.Location = new System.Drawing.Point(13, 13);
            this.mTree.Name = "mTree";
            this.mTree.Size = new System.Drawing.Size(303, 188);
            this.mTree.TabIndex = 20;
            // 
            // mPick
            // 
            this.mPick.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mPick.Location = new System.Drawing.Point(322, 147);
            this.mPick.Name = "mPick";
            this.mPick.Size = new System.Drawing.Size(83, 21);
            this.mPick.TabIndex = 21;
            this.mPick.Text = "Edit...";
            // 
            // mRemove
            // 
            this.mRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mRemove.Location = new System.Drawing.Point(322, 174);
            this.mRemove.Name = "mRemove";
            this.mRemove.Size = new System.Drawing.Size(83, 21);
            this.mRemove.TabIndex = 22;
            this.mRemove.Text = "Remove";
            // 
            // NavigationDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(418, 240);
            this.Controls.Add(this.mRemove);
            this.Controls.Add(this.mPick);
            this.Controls.Add(this.mTree);
            this.Controls.Add(this.mRight);
            this.Controls.Add(this.mLeft);
            this.Controls.Add(this.mNew);
            this.Controls.Add(this.mDown);
            this.Controls.Add(this.mUp);
            this.Controls.Add(this.mEditText);
            this.Controls.Add(this.mEdit);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(434, 176);
            this.Name = "NavigationDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Navigation";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Designer-created controls; their texts are replaced by localized strings in
        /// InitLocalizedStrings, so the literals set in InitializeComponent only show at design
        /// time.
        /// </summary>
        private System.Windows.Forms.Button mEdit;
        private System.Windows.Forms.Button mEditText;
        private System.Windows.Forms.Button mNew;
        private System.Windows.Forms.Button mDown;
        private System.Windows.Forms.Button mUp;
        private System.Windows.Forms.Button mLeft;
        private System.Windows.Forms.Button mRight;
        /// <summary>
        /// Each tree node's Tag holds the navPoint XmlNode it was built from; SelectedNode and
        /// SelectNodeWithTag depend on that pairing.
        /// </summary>
        private TELTATRO.AppKit.CustomTreeView mTree;
        private System.Windows.Forms.Button mPick;
        private System.Windows.Forms.Button mRemove;
    }
}
