/*
 * Dialog that exports a product's registers to an XML file the user chooses. The path box checks
 * every edit and only enables Launch for a path with no invalid characters, a .xml extension and
 * an existing directory. Launch runs the export on a new thread while a modal progress window is
 * shown. The progress window's result decides whether the export counts as done or is aborted, and
 * Close returns that flag as the dialog result.
 */
using System;
using System.IO;
using System.Threading;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using Microsoft.Win32;

using Business_Layer_ZENMETRO;

namespace Logiciel_ZENMETRO_IHM
{
    /// <summary>
    /// Logique d'interaction pour CatchRegister_DialogBox.xaml
    /// </summary>
    public partial class CatchRegister_DialogBox : Window
    {
        /// <summary>
        /// Business object supplied by the caller, which is not created or disposed here.
        /// </summary>
        private Interface_Business_ZENMETRO _Product_Management;

        //##########################################################################################
        //####                               Cotr and Init                                      ####
        //##########################################################################################
        public CatchRegister_DialogBox(Interface_Business_ZENMETRO Product_Management)
        {
            InitializeComponent();
            Init_Delegate();
            this._Product_Management = Product_Management;
            // Launch stays disabled until Handler_Check_Extension_File accepts a path.
            Launch_Button.IsEnabled = false;
            // Shows the first entry returned for the product name.
            Product_Name_Display.Content = this._Product_Management.Description_Product(Product_Information_Type.PRODUCT_NAME, Serial_Parameter.BAUDRATE)[0];
        }

        private void Init_Delegate()
        {
            Close_Button.Click += new RoutedEventHandler(Handler_Close);
            OpenFileDialog_Button.Click += new RoutedEventHandler(Handler_Select_File);
            Launch_Button.Click += new RoutedEventHandler(Handler_Export_Treatment);
            FilePath_Box.TextChanged += new TextChangedEventHandler(Handler_Check_Extension_File);
        }


        //###########################################################################################
        //####            Handler Events CatchRegister_Dialog                                   ####
        //###########################################################################################
        private void Handler_Close(Object sender, RoutedEventArgs Args)
        {
            // Returns true only if the last export was not aborted. It is false if no export ran.
            DialogResult = Export_Done;
            this.Close();
        }

        private void Handler_Select_File(Object sender, RoutedEventArgs Args)
        {
            SaveFileDialog sfd = new SaveFileDialog()
            {
                Title = "Save Configuration File",
                DefaultExt = ".xml",
                Filter = "XML Files (.xml)|*.xml",
                InitialDirectory = Options_Class.Configuration_Folder,
            };

            bool? result = sfd.ShowDialog();

            // Process input if the user clicked OK.
            if (result == true)
            {
                // Setting the text fires the validation handler, which updates FilePath and
                // Launch.
                FilePath_Box.Text = sfd.FileName;
            }
        }

        /// <summary>
        /// Last accepted path. Typing an invalid path leaves it unchanged but disables Launch.
        /// </summary>
        private String FilePath = "";

        private void Handler_Check_Extension_File(Object sender, TextChangedEventArgs Args)
        {
            String S = ((TextBox)sender).Text;

            // The extension check is case-sensitive. For example, a path ending in ".XML" gets
            // ".XML" from GetExtension, fails the comparison and leaves Launch disabled.
            if (S.IndexOfAny(System.IO.Path.GetInvalidPathChars()) < 0 && System.IO.Path.GetExtension(S) == ".xml" && System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(S)) == true)
            {
                this.FilePath = S;
                Launch_Button.IsEnabled = true;
            }
            else
	        {
                Launch_Button.IsEnabled = false;
            }
        }

        private bool Export_Done = false;
        private Thread Export_Register_Treatment_Thread;

        private void Handler_Export_Treatment(Object sender, RoutedEventArgs Args)
        {
            Export_Register_Treatment_Thread = new Thread(Export_Treatment_Function);

            // The progress window receives the export thread. A false result from its ShowDialog
            // is treated as a request to abort.
            Progress_Window P = new Progress_Window("Export...", Export_Register_Treatment_Thread, false);

            // Started before ShowDialog, because ShowDialog blocks until the progress window
            // closes.
            Export_Register_Treatment_Thread.Start();

            bool? Need_To_Be_Aborted = P.ShowDialog();

            if (Need_To_Be_Aborted == false)
            {
                Export_Done = false;
                // Asks the business object to stop the export that is running.
                this._Product_Management.Abort_Operation();
            }
            else
            {
                Export_Done = true;
            }
        }

        private void Export_Treatment_Function()
        {
            // Runs on the export thread with the path last accepted by the validation handler.
            _Product_Management.Configuration_Management_Operation(Configuration_Operation.EXPORT_REGISTERS, this.FilePath);
        }
    }
}
