using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Zentevik.DpmConnectForMinoza;
using Zentevik.DpmConnectForMinoza.Properties;
using Zentevik.GALNENIA.SpeechExec;
using Trace = Zentevik.GALNENIA.SpeechExec.Trace;

namespace Zentevik.DpmConnectForMinoza.Forms
{
    public partial class AboutBox : FormBase
    {
        public AboutBox()
        {
            Trace.LogEnter("AboutBox", "AboutBox");
            this.InitializeComponent();
            // Set the form title.
            this.Text = this.lblProd.Text = Resources.TextProductName;

            // Version and build

            // Try to determine the correct assembly.
            System.Version assemblyVersion = null;
            try
            {
                // GetEntryAssembly can return null under a non-managed host. The resulting
                // exception falls through to the executing assembly.
                assemblyVersion = Assembly.GetEntryAssembly().GetName().Version;
            }
            catch
            {
                try
                {
                    assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
                }
                catch
                {
                }
            }

            if (assemblyVersion != null)
            {
                // Version displayed from file version settings in Project / set in AssemblyInfo file
                // Format Major.Minor (Internal)
                lblVersionBuild.Text += assemblyVersion.Major + "." +
                                        assemblyVersion.Minor + " (b" + 
                                        assemblyVersion.Build + "." +
                                        assemblyVersion.Revision + ")";
            }
        }

        public string DeviceInformation
        {
            set 
            {
                this.lblAdditionalInfo.Text = value;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Trace.LogEnter("AboutBox", "btnOK_Click");            
            // Hidden rather than closed, so the same instance can be shown again.
            this.Hide();
        }

        /// <summary>
        /// Handles the key down event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void AboutBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Hide the form if escape is pressed.
            if (e.KeyCode == Keys.Escape && !e.Control && !e.Alt && !e.Shift)
            {
                // This handler is attached to both the form and btnOK, because the form does not
                // preview keys.
                e.Handled = true;
                this.Hide();
            }
        }

        private void linkProduct_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The link text is passed to the shell as the target. Any failure is ignored, so
                // the click does nothing.
                Process.Start(this.linkProduct.Text);
            }
            catch
            { 
            }
        }
    }
}
