/*
 * Lets the user read the product's local Bluetooth address, scan for remote devices, pick or type
 * a remote address, and connect or disconnect, all through the business-layer interface given to
 * the constructor. Each operation runs its blocking business call on a new worker thread in
 * Bluetooth_Operation_Treatment. That method posts the returned string list back to the UI thread,
 * where Bluetooth_Result_Treatment updates the connection flag or the scan list. The
 * Status_Connexion setter then sets the buttons to match the connection, and
 * Check_Remote_Address_Box enables Connect only for a valid address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;
using System.Threading;

using Business_Layer_ZENMETRO;

namespace Logiciel_ZENMETRO_IHM
{
    public partial class Bluetooth_Management_DialogBox : Window
    {
//  Private variable to manage

        private Interface_Business_ZENMETRO _Product_Management;
        private Thread Bluetooth_Treatment_Thread;
        /// <summary>
        /// Holds the last remote address that passed the 12-hex-digit check and is sent as the only
        /// list element on CONNECT_REMOTE. It keeps its value while the box holds invalid text.
        /// </summary>
        private string Remote_Bluetooth_Address = " ";

        /// <summary>
        /// Lists the operations the worker thread can run; Bluetooth_Operation_Treatment maps each
        /// one to a single Bluetooth_Operation value of the business layer.
        /// </summary>
        enum DialogBox_Bluetooth_Operation
        {
            SCAN_REMOTE = 0,
            CONNECT_TO_REMOTE = 1,
            DISCONNECT_TO_REMOTE = 2,
            CONNECTION_STATUS = 3
        };

// Delegate
        private delegate void Bluetooth_Delegate(DialogBox_Bluetooth_Operation Operation, List<string> Result);
        /// <summary>
        /// Points to Bluetooth_Result_Treatment. It must be assigned before any worker thread
        /// starts, because the worker passes it to Dispatcher.BeginInvoke.
        /// </summary>
        private Bluetooth_Delegate Handler_Bluetooth_Delegate;

// Constructor
        public Bluetooth_Management_DialogBox(Interface_Business_ZENMETRO Product_Management)
        {
            InitializeComponent();

// Init variable
            this._Product_Management = Product_Management;
            // Shows the first element of the product-name list.
            this.Product_Name_Display.Content = this._Product_Management.Description_Product(Product_Information_Type.PRODUCT_NAME)[0];

            this.Init_Delegate();

            Local_Address_Box.Text = this._Product_Management.Bluetooth_Function_Management(Bluetooth_Operation.LOCAL_BLUETOOTH_ADDRESS, new List<string>())[0];
            // Sets the box directly rather than through the Status_Connexion setter, so the button
            // states are adjusted only when the status result arrives.
            this.Status_Connexion_Box.Value = false;

            this.Handler_Bluetooth_Delegate = new Bluetooth_Delegate(this.Bluetooth_Result_Treatment);

            this.Bluetooth_Treatment_Thread = new Thread(this.Bluetooth_Operation_Treatment);
            // Join waits only for the business call on the worker. The result is queued with
            // BeginInvoke and handled on this UI thread after the constructor returns, because the
            // UI thread is blocked here until then.
            this.Bluetooth_Treatment_Thread.Start(DialogBox_Bluetooth_Operation.CONNECTION_STATUS);
            this.Bluetooth_Treatment_Thread.Join();
        }

// Private method

        private bool Status_Connexion
        {
            // When connected, only Disconnect is usable and the address box is locked. When
            // disconnected, Scan and the address box are enabled, Disconnect is disabled, and
            // Connect is enabled only if the box already holds a valid address.
            set 
            { 
                this.Status_Connexion_Box.Value = value;

                if (value == true)
                {
                    this.Scan_Button.IsEnabled = false;
                    this.Disconnect_Button.IsEnabled = true;

                    this.Remote_Address_Box.IsEnabled = false;
                    this.Connect_Button.IsEnabled = false;

                    this.Status_Connexion_Label.Content = "CONNECTED";
                }
                else
                {
                    this.Scan_Button.IsEnabled = true;
                    this.Disconnect_Button.IsEnabled = false;

                    this.Remote_Address_Box.IsEnabled = true;

                    this.Status_Connexion_Label.Content = "DISCONNECTED";
                    this.Check_Remote_Address_Box();
                }
            }
            get
            { return Status_Connexion_Box.Value; }
        }

        private void Init_Delegate()
        {
            this.Close_Button.Click += this.Handler_Close;
            this.Remote_Address_Box.TextChanged += this.Handler_Remote_Address_Check;

            this.Scan_Button.Click += this.Handler_Scan_Treatment;
            this.Scan_Address_Box.SelectionChanged += this.Handler_Selected_Item;
            this.Connect_Button.Click += this.Handler_Connection_To_Remote;
            this.Disconnect_Button.Click += this.Handler_Disconnect_Bluetooth;

            this.Closing += this.Closing_Event;
        }

// Private event handler

        private void Handler_Close(object sender, RoutedEventArgs Args)
        {
            this.Close();
        }

        /// <summary>
        /// Aborts the worker thread that was started last. Any exception from Abort is swallowed,
        /// so the window still closes.
        /// </summary>
        private void Closing_Event(object sender, System.ComponentModel.CancelEventArgs Args)
        {
            try
            {
                this.Bluetooth_Treatment_Thread.Abort();
            }
            catch { }

            this.Bluetooth_Treatment_Thread = null;
        }

        private void Handler_Remote_Address_Check(object sender, RoutedEventArgs Args)
        {
            this.Check_Remote_Address_Box();
        }
        
        private void Check_Remote_Address_Box()
        {
            // Accepts exactly twelve hex digits with no separators: "00A1B2C3D4E5" passes and
            // enables Connect, but "00:A1:B2:C3:D4:E5" fails.
            Regex Check_Mac_Address = new Regex("^([A-Fa-f0-9]){12,12}$");

            if (Check_Mac_Address.IsMatch(Remote_Address_Box.Text))
            {
                Connect_Button.IsEnabled = true;
                Remote_Bluetooth_Address = Remote_Address_Box.Text;
            }
            else
            {
                Connect_Button.IsEnabled = false;
            }
        }

        private void Handler_Scan_Treatment(object sender, RoutedEventArgs Args)
        {
            // The thread is created first so the progress window can receive it, and it is started
            // before ShowDialog, which blocks until that window closes.
            this.Bluetooth_Treatment_Thread = new Thread(this.Bluetooth_Operation_Treatment);

            Progress_Window Progress_Window_Font = new Progress_Window("Scanning", this.Bluetooth_Treatment_Thread, false);
            Progress_Window_Font.Owner = this;

            this.Bluetooth_Treatment_Thread.Start(DialogBox_Bluetooth_Operation.SCAN_REMOTE);

            bool? Return_Close_Window = Progress_Window_Font.ShowDialog();

            // Only an explicit false result asks the business layer to abort; true or null leaves
            // the operation running.
            if (Return_Close_Window == false)
            {
                this._Product_Management.Abort_Operation();
            }
        }

        private void Handler_Selected_Item(object sender, SelectionChangedEventArgs Args)
        {
            // SelectedIndex is -1 when nothing is selected, and the address box is then cleared.
            // Setting Text raises TextChanged, so the address check runs again in both cases.
            if (this.Scan_Address_Box.SelectedIndex != -1)
            {
                this.Remote_Address_Box.Text = this.Scan_Address_Box.SelectedItem.ToString();
            }
            else
            {
                this.Remote_Address_Box.Text = "";
            }
        }

        /// <summary>
        /// Follows the same pattern as scanning. The worker reads Remote_Bluetooth_Address when it
        /// runs, so the last validated address is the one sent.
        /// </summary>
        private void Handler_Connection_To_Remote(object sender, RoutedEventArgs Args)
        {
            this.Bluetooth_Treatment_Thread = new Thread(this.Bluetooth_Operation_Treatment);

            Progress_Window Progress_Window_Font = new Progress_Window("Connection to remote", this.Bluetooth_Treatment_Thread, false);
            Progress_Window_Font.Owner = this;

            this.Bluetooth_Treatment_Thread.Start(DialogBox_Bluetooth_Operation.CONNECT_TO_REMOTE);

            bool? Return_Close_Window = Progress_Window_Font.ShowDialog();

            if (Return_Close_Window == false)
            {
                this._Product_Management.Abort_Operation();
            }
        }

        private void Handler_Disconnect_Bluetooth(object sender, RoutedEventArgs Args)
        {
            // Shows no progress window; the handler returns at once and the status update arrives
            // later through the dispatcher.
            this.Bluetooth_Treatment_Thread = new Thread(this.Bluetooth_Operation_Treatment);
            this.Bluetooth_Treatment_Thread.Start(DialogBox_Bluetooth_Operation.DISCONNECT_TO_REMOTE);
        }

// Treatment

        private void Bluetooth_Operation_Treatment(object Operation)
        {
            // Runs on the worker thread. The business call finishes here, before BeginInvoke, and
            // only the result handling is passed to the UI thread, since WPF controls may be
            // touched only by the thread that owns them.
            DialogBox_Bluetooth_Operation Operation_Bluetooth = (DialogBox_Bluetooth_Operation)Operation;

            switch (Operation_Bluetooth)
            {
                case DialogBox_Bluetooth_Operation.CONNECT_TO_REMOTE:
                    this.Dispatcher.BeginInvoke(this.Handler_Bluetooth_Delegate, new object[] { Operation_Bluetooth, this._Product_Management.Bluetooth_Function_Management(Bluetooth_Operation.CONNECT_REMOTE, new List<string>() { this.Remote_Bluetooth_Address } ) });
                    break;

                case DialogBox_Bluetooth_Operation.CONNECTION_STATUS:
                    this.Dispatcher.BeginInvoke(this.Handler_Bluetooth_Delegate, new object[] { Operation_Bluetooth, this._Product_Management.Bluetooth_Function_Management(Bluetooth_Operation.STATUS_CONNECTION, new List<string>()) });
                    break;

                case DialogBox_Bluetooth_Operation.DISCONNECT_TO_REMOTE:
                    this.Dispatcher.BeginInvoke(this.Handler_Bluetooth_Delegate, new object[] { Operation_Bluetooth, this._Product_Management.Bluetooth_Function_Management(Bluetooth_Operation.DISCONNECT_BLUETOOTH, new List<string>()) });
                    break;

                case DialogBox_Bluetooth_Operation.SCAN_REMOTE:
                    this.Dispatcher.BeginInvoke(this.Handler_Bluetooth_Delegate, new object[] { Operation_Bluetooth, this._Product_Management.Bluetooth_Function_Management(Bluetooth_Operation.SCAN_PERIPHERIC, new List<string>()) });
                    break;
            }
        }

        /// <summary>
        /// Runs on the UI thread. Convert.ToBoolean needs Result[0] to be "True" or "False" in any
        /// case; other text throws FormatException, and an empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void Bluetooth_Result_Treatment(DialogBox_Bluetooth_Operation Operation, List<string> Result)
        {
            switch (Operation)
            {
                case DialogBox_Bluetooth_Operation.CONNECT_TO_REMOTE:
                    this.Status_Connexion = Convert.ToBoolean(Result[0]);
                    break;

                case DialogBox_Bluetooth_Operation.CONNECTION_STATUS:
                    this.Status_Connexion = Convert.ToBoolean(Result[0]);
                    break;

                case DialogBox_Bluetooth_Operation.DISCONNECT_TO_REMOTE:
                    // A true result means the disconnect succeeded, so the connection flag is set
                    // to its negation, false.
                    this.Status_Connexion = ! Convert.ToBoolean(Result[0]);
                    break;

                case DialogBox_Bluetooth_Operation.SCAN_REMOTE:
                    // Binds the returned list as it is; each entry's ToString becomes the text
                    // copied into the address box when it is selected.
                    this.Scan_Address_Box.ItemsSource = Result;
                    break;
            }
        }
    }
}
