/*
 * Shows one product's register configuration as a tab, with one column per register group. The
 * constructor first builds the group panels and stores them in _GroupContainer_Dictionary, then
 * adds each service's Command_Register box to its group's panel, and then starts Scan_Thread.
 * Scan_Thread reads the product status every 50 ms, releases any status it handles and shows the
 * matching dialog on the UI thread through Dispatcher.Invoke. Close_Treatment tears the tab down
 * only when no Content_Communication in a TabItem_Communication of the parent TabControl holds an
 * equal product. It stops the polling, asks about unsaved registers, calls Dispose and removes the
 * tab.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using Business_Layer_ZENMETRO;
using System.Threading;
using System.Windows;
using System.IO;
using System.Windows.Input;
using System.Diagnostics;
using System.Collections.Generic;

namespace Logiciel_ZENMETRO_IHM
{
    // <summary>
    // Logique d'interaction pour TabItem_Configuration.xaml
    // </summary>
    public partial class TabItem_Configuration : TabItem
    {
        // Product
        public Interface_Business_ZENMETRO _Product_Management { get; private set; }

        // Parent TabItem
        private TabControl _Parent_TabItem;

        // Thread
        private Thread Restore_Thread;
        /// <summary>
        /// Polling thread that Thread_Refreshment runs; Stop_Thread aborts it, and nothing else
        /// ends it.
        /// </summary>
        private Thread Scan_Thread;

        // Event
        private delegate void Display_Delegate();
        /// <summary>
        /// Set once in the constructor as "&lt;first communication information value&gt; :
        /// &lt;first product name value&gt;", and reused as the header title.
        /// </summary>
        private string _WindowName;
        public string WindowName
        {
            get { return _WindowName; }
        }

        // Manage groups
        private Dictionary<string, WrapPanel> _GroupContainer_Dictionary = new Dictionary<string, WrapPanel>();

        // Default constructor
        public TabItem_Configuration()
        {
            // Only loads the XAML: no product, parent, handlers or polling thread are set, so
            // Close_Treatment and the handlers need the other constructor.
            this.InitializeComponent();
        }

        // Constructeur
        public TabItem_Configuration(Interface_Business_ZENMETRO Product_Management, TabControl Parent_TabItem)
        {
            this.InitializeComponent();

            // UI
            _Product_Management = Product_Management;
            // The parent TabControl is kept so that Close_Treatment can look for communication
            // tabs that share this product.
            _Parent_TabItem = Parent_TabItem;

            // Event
            Export_Registers_Button.Click += new RoutedEventHandler(Handler_To_Export_Registers);
            Import_Registers_Button.Click += new RoutedEventHandler(Handler_To_Import_Registers);
            Save_Registers_Button.Click += new RoutedEventHandler(Handler_Save_Registers);
            Restore_Button.Click += new RoutedEventHandler(Handler_Restore_Registers);
            Bluetooth_Button.Click += new RoutedEventHandler(Handler_To_Bluetooth_Management);

            // Initialisation
            Initializes_Product();

            // Must run after Initializes_Product, because the boxes are placed through
            // _GroupContainer_Dictionary, which that method fills.
            Initialize_Register_Boxes();

            // IsBackground means this thread does not keep the process alive. It starts before the
            // header is set, so status dialogs can begin as soon as the constructor reaches this
            // point.
            Scan_Thread = new Thread(Thread_Refreshment) { IsBackground = true };
            Scan_Thread.Start();

            // Header
            _WindowName = _Product_Management.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.COMMUNICATION_INFORMATION, Serial_Parameter.PORT_NAME)[0] + " : " + _Product_Management.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.PRODUCT_NAME, Serial_Parameter.PORT_NAME)[0];
            // The header control gets this tab and the "<communication> : <product name>" title
            // built just above.
            Header_TabItem Header = new Header_TabItem(this) { Title = _WindowName };
            this.Header = Header;

            // The \r\n puts the firmware value on a second line below the "Version :" label.
            Product_Firmware_Version.Text = "Version :\r\n" + _Product_Management.getFirmwareVersion();
        }

        // Close treatment
        public void Close_Treatment(bool Abort_Config = false)
        {
            // Passed to _Product_Management.Dispose. It becomes true only when the
            // unsaved-registers dialog returns true. In every other case, including Abort_Config,
            // it stays false.
            bool Force_Quit = false;
            // Stays true unless some communication tab content holds a product equal to this one.
            // In that case the whole teardown below is skipped and this tab stays open.
            bool Same_ProductInstance_Not_Found = true;

            // Have we duplicate product
            foreach (object Child in _Parent_TabItem.Items)
            {
                // Matches exact types only. The inner break leaves only the current communication
                // container; the outer loop goes on, but the flag cannot become true again.
                if (Child.GetType() == typeof(TabItem_Communication))
                {
                    foreach (object Child_2 in ((TabItem_Communication)Child).Communication_Container.Children)
                    {
                        if (Child_2.GetType() == typeof(Content_Communication))
                        {
                            if (this._Product_Management.Equals(((Content_Communication)Child_2).Product_Management))
                            {
                                Same_ProductInstance_Not_Found = false;
                                break;
                            }
                        }
                    }
                }
            }

            // Order: polling stops before the unsaved check and before Dispose, so neither
            // Scan_Thread nor any register box keeps using the product while it is being disposed.
            if (Same_ProductInstance_Not_Found)
            {
                {
                    // Stop registers refreshment
                    Stop_Thread();

                    // Verify if register modification not saved
                    if (Convert.ToBoolean(_Product_Management.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.REGISTERS_UNSAVED, Serial_Parameter.PORT_NAME)[0]) && !Abort_Config)
                    {
                        // This dialog is reached only when the first REGISTERS_UNSAVED value
                        // converts to true and Abort_Config is false; the no-response path passes
                        // true and skips it. Its title uses the same "<communication> : <product
                        // name>" form as the tab header.
                        Confirm_DialogBox fenConf = new Confirm_DialogBox("Are you sure to quit whithout saving registers?", true, "Save", "Quit");
                        fenConf.Title = _Product_Management.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.COMMUNICATION_INFORMATION, Serial_Parameter.PORT_NAME)[0] + " : " + _Product_Management.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.PRODUCT_NAME, Serial_Parameter.PORT_NAME)[0];
                        // A true result sets Force_Quit; false or null leaves it false.
                        if (fenConf.ShowDialog() == true)
                        { Force_Quit = true; }
                    }

                    // Dispose
                    if (!_Product_Management.Dispose(Force_Quit))
                    {
                        // Invalide configuration
                        Confirm_DialogBox fenConf = new Confirm_DialogBox("The selected configuration is not allowed.\nYour modem will stay in command mode until you select a valid configuration.\nPlease correct your configuration manually or reboot your modem before doing any further action with the VALTATRO-ZENMETRO Configuration Manager.", false, "OK", "Cancel");
                        // Shown when Dispose returns false. Whether Dispose succeeds or not, the
                        // tab then removes itself from its parent TabControl.
                        fenConf.Title = "Warning";
                        fenConf.Owner = Window.GetWindow(this);
                        fenConf.Width = 300;
                        fenConf.Height = 225;
                        fenConf.ShowDialog();
                    }

                    // Close window
                    ((TabControl)this.Parent).Items.Remove(this);
                }
            }
        }

        // Initialisation produit courant
        private void Initializes_Product()
        {

            // Ajoute les labels categorie
            Main_Register_Container.Columns = _Product_Management.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.GROUP_LABEL, Serial_Parameter.PORT_NAME).Count;
            // One row with as many columns as there are group labels. For example, three labels
            // give a 1 x 3 layout, one column per group, filled in the order of the list.
            Main_Register_Container.Rows = 1;

            // Each label gets a vertical WrapPanel whose first child is a bold, centred title.
            // Register boxes are later appended under it through the dictionary.
            foreach (string Groupe in _Product_Management.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.GROUP_LABEL, Serial_Parameter.PORT_NAME))
            {

                WrapPanel GroupRegisters = new WrapPanel() { HorizontalAlignment = HorizontalAlignment.Center, Orientation = Orientation.Vertical };

                GroupRegisters.Children.Add(new Label() { Content = new TextBlock() { FontSize = 16, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap, Text = Groupe, TextAlignment = TextAlignment.Center }, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 0, 0, 20) });
                Main_Register_Container.Children.Add(GroupRegisters);
                _GroupContainer_Dictionary.Add(Groupe, GroupRegisters);
            }

            // Produit uniquement Bluetooth
            if (_Product_Management.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.PRODUCT_CATEGORY, Serial_Parameter.PORT_NAME)[0] == "BLUETOOTH")
            {
                // Shown only when the first category value is exactly "BLUETOOTH"; otherwise the
                // button keeps the visibility set in XAML.
                Bluetooth_Button.Visibility = Visibility.Visible;
            }

            // Change image
            BitmapImage Picture_Product = new BitmapImage();
            // BeginInit is called outside the try but EndInit inside it. Any failure here, such as
            // a missing file, a bad URI or an empty description list, is swallowed, leaving the
            // picture, tooltip and click handler unset.
            Picture_Product.BeginInit();
            try
            {
                Picture_Product.UriSource = new Uri(Path.Combine(Business_Layer_ZENMETRO.Options_Class.Picture_Library_Folder, _Product_Management.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.PRODUCT_PICTURE, Serial_Parameter.PORT_NAME)[0]));

                // WPF decodes the image at a width of 500 pixels instead of its full size.
                Picture_Product.DecodePixelWidth = 500;
                Picture_Product.EndInit();

                Product_Picture.Source = Picture_Product;

                // The click handler, tooltip and hand cursor are added only when the first link
                // value is not an empty string.
                if (_Product_Management.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.INTERNET_LINK, Serial_Parameter.PORT_NAME)[0] != "")
                {
                    Product_Picture.MouseDown += new MouseButtonEventHandler(Handler_Web_Connection);
                    Product_Picture.ToolTip = "Click to access product web page";
                    Product_Picture.Cursor = Cursors.Hand;
                }
            }
            catch { }
        }

        // Initialize Registers Box
        private void Initialize_Register_Boxes()
        {
            // Ajout des registres
            Command_Register newBox;

            // Services whose GROUP information is null get no box. Every other service must name a
            // group that Initializes_Product has already put in the dictionary.
            foreach (string Service in _Product_Management.List_Services(false))
            {
                if (_Product_Management.Service_Information(Service, Service_Information_Type.GROUP) != null)
                {
                    // Each box gets the shared product object and the service name, and is
                    // appended below the earlier boxes of the same group.
                    newBox = new Command_Register(Service, _Product_Management) { Margin = new Thickness(0, 5, 0, 5) };
                    _GroupContainer_Dictionary[_Product_Management.Service_Information(Service, Service_Information_Type.GROUP)].Children.Add(newBox);
                }
            }
        }

        // Gérer le click sur l'export des registres
        private void Handler_To_Export_Registers(Object sender, RoutedEventArgs Args)
        {
            // Modal and owned by the containing window, so the tab stays blocked until the dialog
            // closes.
            CatchRegister_DialogBox fenCatchRegister = new CatchRegister_DialogBox(_Product_Management) { Owner = Window.GetWindow(this) };
            fenCatchRegister.ShowDialog();
        }

        // Gérer le click sur l'import des registres
        private void Handler_To_Import_Registers(Object sender, RoutedEventArgs Args)
        {
            SendRegister_DialogBox fenSendRegister = new SendRegister_DialogBox(_Product_Management) { Owner = Window.GetWindow(this) };
            fenSendRegister.ShowDialog();
        }

        // Gérer le click sur l'ouverture de la fenêtre bluetooth
        private void Handler_To_Bluetooth_Management(Object sender, RoutedEventArgs Args)
        {
            // The handler is removed while the modal dialog is open and re-added afterwards, so
            // exactly one subscription remains once the dialog closes.
            Bluetooth_Button.Click -= new RoutedEventHandler(Handler_To_Bluetooth_Management);
            Bluetooth_Management_DialogBox fenBluetoothManagement = new Bluetooth_Management_DialogBox(_Product_Management) { Owner = Window.GetWindow(this) };
            fenBluetoothManagement.ShowDialog();
            Bluetooth_Button.Click += new RoutedEventHandler(Handler_To_Bluetooth_Management);
        }

        // Lien internet
        private void Handler_Web_Connection(object sender, System.Windows.Input.MouseEventArgs Args)
        {
            // Only a press that finds the left button down opens the link. The link string goes
            // straight to Process.Start, and any exception from it is ignored.
            if (Args.LeftButton == MouseButtonState.Pressed)
            {
                try
                {
                    Process.Start(_Product_Management.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.INTERNET_LINK, Serial_Parameter.PORT_NAME)[0]);
                }
                catch { }
            }
        }

        // Gérer le click sur la sauvegarde des registres
        private void Handler_Save_Registers(Object sender, RoutedEventArgs Args)
        {
            // SAVE_REGISTERS is sent only when the confirmation returns true.
            Confirm_DialogBox fenConf = new Confirm_DialogBox("Do you want to save register values ?", true, "Save", "Cancel") { Owner = Window.GetWindow(this) };
            if (fenConf.ShowDialog() == true)
            {
                _Product_Management.Global_Function_Management(Product_Global_Operation.SAVE_REGISTERS);
            }
        }

        // Gérer le click la restauration des registres
        private void Handler_Restore_Registers(Object sender, RoutedEventArgs Args)
        {
            Confirm_DialogBox fenConfirmation = new Confirm_DialogBox("Do you want to restore register values ?", true, "Restore", "Cancel") { Title = "Restore Confirmation", Owner = Window.GetWindow(this) };
            if (fenConfirmation.ShowDialog() == true)
            {
                // The thread is created and handed to Progress_Window, and it starts before
                // ShowDialog blocks this handler. The progress window can therefore watch the
                // thread that is already running.
                Restore_Thread = new Thread(Restore_Treatment_Function);
                Progress_Window fenProgress = new Progress_Window("Restoring...", Restore_Thread, false);
                Restore_Thread.Start();

                bool? Button_Result = fenProgress.ShowDialog();

                // Abort_Operation is called only on an explicit false. A true or null result
                // leaves the product operation alone.
                if ((Button_Result.HasValue) && (Button_Result.Value == false))
                {
                    _Product_Management.Abort_Operation();
                }
            }
        }

        // Restore
        private void Restore_Treatment_Function()
        {
            // Restores the default registers, asks for a full register reading, then checks the
            // status every 20 ms. The thread ends only once the status reads PRODUCT_READY.
            _Product_Management.Global_Function_Management(Product_Global_Operation.RESTORE_DEFAULT_REGISTER);
            _Product_Management.Global_Function_Management(Product_Global_Operation.GLOBAL_REGISTERS_READING);
            do
            {
                Thread.Sleep(20);
            }
            while (_Product_Management.Get_Status() != Status_Product_enum.PRODUCT_READY);
        }

        // Thread d'affichage des registres
        private void Thread_Refreshment()
        {
            // Runs until Stop_Thread aborts it. In each case the status is released before the
            // dialog is dispatched, so the next 50 ms pass does not see the same status again.
            // Invoke is synchronous, so polling pauses while a dialog is open. Statuses not listed
            // here are left unreleased.
            while (true)
            {
                // Attente
                Thread.Sleep(50);

                // Treatment
                switch (_Product_Management.Get_Status())
                {
                    case Status_Product_enum.NO_PRODUCT_RESPONSE:
                        {
                            _Product_Management.Release_Status();

                            {
                                // The dialog, and the Close_Treatment(true) that follows it, run
                                // on the UI thread; this thread waits until both return.
                                this.Dispatcher.Invoke(new Display_Delegate(Delegate_To_Treat_No_Response));
                            }
                            break;
                        }
                    case Status_Product_enum.INVALID_PARAMETERS_COHERENCY:
                        {
                            _Product_Management.Release_Status();
                            this.Dispatcher.Invoke(new Display_Delegate(Delegate_To_Treat_Parameters_Coherency));
                            break;
                        }
                    // Warning 1
                    case Status_Product_enum.WARNING_STATE_1:
                        {
                            _Product_Management.Release_Status();

                            {
                                this.Dispatcher.Invoke(new Display_Delegate(Delegate_To_Treat_Warning_1));
                            }
                            break;
                        }
                    // Warning 2
                    case Status_Product_enum.WARNING_STATE_2:
                        {
                            _Product_Management.Release_Status();

                            {
                                this.Dispatcher.Invoke(new Display_Delegate(Delegate_To_Treat_Warning_2));
                            }
                            break;
                        }
                }
            }
        }

        // Treatment to verify parameters coherency
        private void Delegate_To_Treat_Parameters_Coherency()
        {
            // Each of these delegates shows one modal warning owned by the window. The "Cancel"
            // label is passed to the dialog, and any result is ignored.
            Confirm_DialogBox fenConf = new Confirm_DialogBox("The selected configuration is not allowed.\nPlease select a valid configuration as described in the user guide.", false, "OK", "Cancel");
            fenConf.Title = "Warning";
            fenConf.Owner = Window.GetWindow(this);
            fenConf.ShowDialog();
        }

        // Delegate Warning 1
        private void Delegate_To_Treat_Warning_1()
        {
            Confirm_DialogBox fenConf = new Confirm_DialogBox("The power register has been actualized to respect conformity.", false, "OK", "Cancel");
            fenConf.Title = "Warning";
            fenConf.Owner = Window.GetWindow(this);
            fenConf.ShowDialog();
        }

        // Delegate Warning 2
        private void Delegate_To_Treat_Warning_2()
        {
            Confirm_DialogBox fenConf = new Confirm_DialogBox("You can't change power. Please change channel to access higher power.", false, "OK", "Cancel");
            fenConf.Title = "Warning";
            fenConf.Owner = Window.GetWindow(this);
            fenConf.ShowDialog();
        }

        // Delegate
        private void Delegate_To_Treat_No_Response()
        {
            // After the message, Close_Treatment(true) skips the unsaved-registers question. If a
            // communication tab still holds the same product, the tab stays open.
            Confirm_DialogBox fenConf = new Confirm_DialogBox("No response product. The configuration panel will be closed.\nPlease restart the modem and open again configuration panel.", false, "OK", "Cancel");
            fenConf.Title = "Warning";
            fenConf.Owner = Window.GetWindow(this);
            fenConf.ShowDialog();

            // Treatment
            Close_Treatment(true);
        }

        // Stop registers refreshment
        private void Stop_Thread()
        {
            // Stops the status polling first, then asks every Command_Register box in every group
            // panel to stop its own refresh. Only children of exactly these types are visited.
            Scan_Thread.Abort();

            // Stoppe tous les threads de données
            foreach (object Group in Main_Register_Container.Children)
            {
                if (Group.GetType() == typeof(WrapPanel))
                {
                    foreach (object Box in ((WrapPanel)Group).Children)
                    {
                        if (Box.GetType() == typeof(Command_Register))
                        {
                            ((Command_Register)Box).Stop_Refreshment();
                        }
                    }
                }
            }
        }
    }
}
