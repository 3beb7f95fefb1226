/*
 * Sends the registers of an XML configuration file to one product. Each time the path text
 * changes, the file is checked through Configuration_Management_Operation with CHECK_FILE, and
 * Launch is enabled only if the check returns "True". The product name and firmware version then
 * shown come from the same business layer. Launch imports the registers, and Close sets
 * DialogResult to whether any import was done.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Business_Layer_ZENMETRO;

namespace Logiciel_ZENMETRO_IHM
{
    /// <summary>
    /// Sends the registers of a configuration file to the product
    /// </summary>
    public partial class SendRegister_DialogBox : Window
    {
        #region Variables
        private Interface_Business_ZENMETRO _Product_Management;
        /// <summary>
        /// Becomes true after the first import and is never reset, so Close reports success even if
        /// the path was changed later.
        /// </summary>
        private bool Import_Done = false;
        #endregion

        #region Constructor
        public SendRegister_DialogBox(Interface_Business_ZENMETRO Product_Management)
        {
            InitializeComponent();
            this._Product_Management = Product_Management;
            Launch_Button.IsEnabled = false;
            Product_Name_Display.Content = this._Product_Management.Description_Product(Product_Information_Type.PRODUCT_NAME)[0];

            Close_Button.Click += new RoutedEventHandler(Handler_Close);
            OpenFileDialog_Button.Click += new RoutedEventHandler(Handler_Select_File);
            Launch_Button.Click += new RoutedEventHandler(Handler_Import_Treatment);
            FilePath_Box.TextChanged += new TextChangedEventHandler(Handler_Check_File);
        }
        #endregion

        #region Event handler
        private void Handler_Close(Object sender, RoutedEventArgs Args)
        {
            // DialogResult tells the opener whether registers were sent during this dialog.
            DialogResult = Import_Done;
            this.Close();
        }

        private void Handler_Select_File(Object sender, RoutedEventArgs Args)
        {
            OpenFileDialog ofd = new OpenFileDialog()
            {
                Title = "Open Configuration File",
                DefaultExt = ".xml",
                Filter = "XML Files (.xml)|*.xml",
                InitialDirectory = Options_Class.Configuration_Folder,
            };

            if (ofd.ShowDialog() == true)
            {
                // Setting the text raises TextChanged, so a file picked here is checked at once by
                // Handler_Check_File.
                FilePath_Box.Text = ofd.FileName;
            }
        }

        private void Handler_Check_File(Object sender, TextChangedEventArgs Args)
        {
            string FilePath = FilePath_Box.Text;
            // Reset first so a missing file, an empty path or a failed check leaves Launch
            // disabled and the display empty.
            Launch_Button.IsEnabled = false;
            File_Content_Display.Content = "";
            if (File.Exists(FilePath))
            {
                // The operation returns text, so the result is compared with "True"; any other
                // answer disables Launch.
                Launch_Button.IsEnabled = _Product_Management.Configuration_Management_Operation(Configuration_Operation.CHECK_FILE, FilePath) == true.ToString();
                // These two queries are made after CHECK_FILE, so they describe the file just
                // checked. This line is reached even when the check fails, which lets the user see
                // which product a rejected file is for.
                File_Content_Display.Content = _Product_Management.Configuration_Management_Operation(Configuration_Operation.PRODUCT_NAME) + " " + _Product_Management.Configuration_Management_Operation(Configuration_Operation.FIMRWARE_VERSION);
            }
        }

        private void Handler_Import_Treatment(Object sender, RoutedEventArgs Args)
        {
            // The file used is the one last checked, because IMPORT_REGISTERS takes no path.
            _Product_Management.Configuration_Management_Operation(Configuration_Operation.IMPORT_REGISTERS);
            Import_Done = true;
            // Disabled after sending so the same file is not sent twice; editing the path enables
            // it again if the check passes.
            Launch_Button.IsEnabled = false;
        }
        #endregion
    }
}
