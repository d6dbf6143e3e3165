using System;
using System.Windows.Forms;

namespace QNCommunication
{
    /// <summary>
    /// Shown while getGaugeList searches the ports; Cancel stops the search.
    /// </summary>
    partial class SearchGaugeForm : Form
    {
        public bool cancelled = false;

        public SearchGaugeForm()
        {
            InitializeComponent();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            cancelled = true;
        }
    }
}
