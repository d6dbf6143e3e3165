namespace QNCommunication
{
    partial class DownloadStatusForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.stringLabel = new System.Windows.Forms.Label();
            this.charLabel = new System.Windows.Forms.Label();
            this.entryLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // stringLabel
            // 
            this.stringLabel.AutoSize = true;
            this.stringLabel.Location = new System.Drawing.Point(12, 12);
            this.stringLabel.Name = "stringLabel";
            this.stringLabel.Text = "Writing strings:";
            // 
            // charLabel
            // 
            this.charLabel.AutoSize = true;
            this.charLabel.Location = new System.Drawing.Point(12, 12);
            this.charLabel.Name = "charLabel";
            this.charLabel.Text = "Writing characters:";
            // 
            // entryLabel
            // 
            this.entryLabel.AutoSize = true;
            this.entryLabel.Location = new System.Drawing.Point(130, 12);
            this.entryLabel.Name = "entryLabel";
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(100, 45);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // DownloadStatusForm
            // 
            this.ClientSize = new System.Drawing.Size(274, 81);
            this.Controls.Add(this.stringLabel);
            this.Controls.Add(this.charLabel);
            this.Controls.Add(this.entryLabel);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "DownloadStatusForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Download";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        internal System.Windows.Forms.Label stringLabel;
        internal System.Windows.Forms.Label charLabel;
        internal System.Windows.Forms.Label entryLabel;
        internal System.Windows.Forms.Button cancelButton;
    }
}
