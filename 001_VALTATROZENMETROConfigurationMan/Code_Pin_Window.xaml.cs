/*
 * Shows a dialog that collects the product PIN code; the caller reads PIN_Code after ShowDialog
 * returns true.
 */
using System.Windows;

namespace Logiciel_ZENMETRO_IHM
{
    /// <summary>
    /// Asks the product pin code
    /// </summary>
    public partial class Code_Pin_Window : Window
    {
        #region Variables
        public string PIN_Code
        {
            // Read from the password box each time it is asked for, so the value is whatever is
            // typed when the dialog closes.
            get { return Pin_Code_Box.Password; }
        }
        #endregion

        #region Constructor
        public Code_Pin_Window()
        {
            InitializeComponent();
            OK_Button.Click += Handler_OK;
            Cancel_Button.Click += Handler_Cancel;
            // Focus goes to the password box so typing can start at once.
            Pin_Code_Box.Focus();
        }
        #endregion

        #region Event handler
        private void Handler_OK(object sender, RoutedEventArgs Args)
        {
            // A true DialogResult closes the dialog and makes ShowDialog return true; Cancel does
            // the same with false.
            DialogResult = true;
        }

        private void Handler_Cancel(object sender, RoutedEventArgs Args)
        {
            DialogResult = false;
        }
        #endregion
    }
}
