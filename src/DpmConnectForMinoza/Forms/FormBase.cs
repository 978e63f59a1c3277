using System.Windows.Forms;

namespace Zentevik.DpmConnectForMinoza.Forms
{
    /// <summary>
    /// Base of the tray program's dialogs.
    /// </summary>
    public class FormBase : Form
    {
        /// <summary>
        /// False: while the dialog is visible, the menu items that open dialogs are disabled.
        /// </summary>
        public virtual bool IsDisplayableWithOtherDialogs()
        {
            return false;
        }
    }
}
