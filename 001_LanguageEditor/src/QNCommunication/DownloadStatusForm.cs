using System;
using System.Windows.Forms;

namespace QNCommunication
{
    /// <summary>
    /// Progress of a language download: which table is written and its current entry.
    /// </summary>
    partial class DownloadStatusForm : Form
    {
        public bool cancelled = false;

        public DownloadStatusForm()
        {
            InitializeComponent();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            cancelled = true;
        }
    }
}
