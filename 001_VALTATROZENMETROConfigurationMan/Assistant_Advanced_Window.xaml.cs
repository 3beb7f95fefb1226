/*
 * Four-step modal wizard that picks a product, chooses scan or manual port settings, applies them
 * and connects to the product through a shared Interface_Business_ZENMETRO. Assistant_Position (0
 * to 3) indexes both the step titles and Panel_0 to Panel_3, and a single click handler moves
 * between them based on the current step and the pressed button. The connection runs on a worker
 * thread while a thread-pool timer polls the product status and marshals progress, success,
 * failure or PIN entry back to the UI thread through the Dispatcher. Finish closes with
 * DialogResult true and leaves Product_Management to the caller; Cancel disposes it.
 */
#pragma warning disable CS1591

namespace Logiciel_ZENMETRO_IHM
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Automation;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.Collections.Generic;
    using System.Linq;

    using System.Threading;
    using Business_Layer_ZENMETRO;

    public partial class Assistant_Advanced_Window : Window
    {
        /// <summary>
        /// Signature used to queue Access_Product_Management on the dispatcher.
        /// </summary>
        private delegate void Access_Delegate();

        /// <summary>
        /// Signature for the UI-thread callbacks queued from Timer_Handler, which itself runs on a
        /// thread-pool thread.
        /// </summary>
        private delegate void Timer_Treatment_Delegate();

        /// <summary>
        /// Public so the owner can use the connected product after Finish; Closer_Cleaner disposes
        /// it only when DialogResult is false.
        /// </summary>
        public Interface_Business_ZENMETRO Product_Management { get; private set; }

        /// <summary>
        /// One header TextBlock is built per entry, in step order, so each index must match
        /// Assistant_Position and the Panel_N number of that step.
        /// </summary>
        private string[] PanelTitle_List = { "I. Product Selection", "II. Access Mode", "III. Port Parameters", "IV. Product connection" };

        /// <summary>
        /// Current step, 0 to 3; starts at 0 (product selection).
        /// </summary>
        private short Assistant_Position;

        /// <summary>
        /// Worker that runs Product_Access; aborted in Closer_Cleaner if it is still alive.
        /// </summary>
        private Thread Thread_Access;

        /// <summary>
        /// Status poller created when step 3 starts; disposed by Timer_Handler on a final status or
        /// by Closer_Cleaner.
        /// </summary>
        private Timer Timer_Refreshment;

        public Assistant_Advanced_Window()
        {
            this.InitializeComponent();
            // Must exist before Init_Product_Panel, which lists products through it.
            Product_Management = new Interface_Business_ZENMETRO();

            Cancel_Button.Click += new RoutedEventHandler(Cancel_Click);
            Previous_Button.Click += new RoutedEventHandler(Assistant_Moving);
            Next_Button.Click += new RoutedEventHandler(Assistant_Moving);

            Search_Button.Click += new RoutedEventHandler(Assistant_Moving);
            Manual_Button.Click += new RoutedEventHandler(Assistant_Moving);

            // Closer_Cleaner runs whichever way the window closes: Cancel, Finish or the window's
            // own close button.
            Closed += new EventHandler(Closer_Cleaner);

            // The header must be built before any Title_Change call, which indexes
            // Step_Container.Children.
            Initialize_Header();
            Init_Product_Panel();
        }

        private void Initialize_Header()
        {
            // Adds one gray, disabled title per step, then highlights the first step as the
            // current one.
            foreach (string Panel_Title in PanelTitle_List)
            {
                Step_Container.Children.Add(new TextBlock
                {
                    Text = Panel_Title,
                    Margin = new Thickness(10),
                    IsEnabled = false,
                    FontSize = 14,
                    Foreground = Brushes.Gray
                });
            }
            ((TextBlock)Step_Container.Children[0]).Foreground = Brushes.Black;
            ((TextBlock)Step_Container.Children[0]).FontWeight = FontWeights.Bold;
            Step_Container.Children[0].IsEnabled = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs Args)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Shared handler for Previous, Next, Search and Manual: the outcome depends on
        /// Assistant_Position and, from step 1 on, on the sender's Name, so each inner case must
        /// match a button name in the XAML. At step 0 the sender is ignored.
        /// </summary>
        private void Assistant_Moving(object sender, RoutedEventArgs Args)
        {
            switch (Assistant_Position)
            {
                case 0:
                    Panel_0.Visibility = Visibility.Hidden;
                    Panel_1.Visibility = Visibility.Visible;
                    Previous_Button.IsEnabled = true;
                    // Next stays disabled on step 1; the user continues by choosing Search or
                    // Manual.
                    Next_Button.IsEnabled = false;
                    Title_Change(Assistant_Position, true);
                    // The product is selected before leaving step 0 so that
                    // Parameter_Display_Boxes lists that product's services.
                    Product_Management.Select_Product(getSelectedProductname());
                    Assistant_Position = 1;
                    break;
                case 1:
                    Panel_1.Visibility = Visibility.Hidden;
                    // Previous returns to step 0; Search and Manual both open step 2 but load
                    // different parameter sets through Parameter_Display_Boxes(true) or (false).
                    switch (((System.Windows.Controls.Button)sender).Name)
                    {
                        case "Previous_Button":
                            Panel_0.Visibility = Visibility.Visible;
                            Previous_Button.IsEnabled = false;
                            Next_Button.IsEnabled = true;
                            Title_Change(Assistant_Position, false);
                            Assistant_Position = 0;
                            break;
                        case "Search_Button":
                            Parameter_Display_Boxes(true);
                            Port_Selection_Label.Content = "Select port name";
                            Port_Selection_Label.Margin = new Thickness(0,0,0,0);
                            Panel_2.Visibility = Visibility.Visible;
                            Title_Change(Assistant_Position, true);
                            Next_Button.IsEnabled = true;
                            Assistant_Position = 2;
                            break;
                        case "Manual_Button":
                            Parameter_Display_Boxes(false);
                            Port_Selection_Label.Content = "Select port settings";
                            Port_Selection_Label.Margin = new Thickness(0, 0, 0, 0);
                            Panel_2.Visibility = Visibility.Visible;
                            Title_Change(Assistant_Position, true);
                            Next_Button.IsEnabled = true;
                            Assistant_Position = 2;
                            break;
                    }
                    break;
                case 2:
                    Panel_2.Visibility = Visibility.Hidden;
                    switch (((System.Windows.Controls.Button)sender).Name)
                    {
                        case "Previous_Button":
                            Panel_1.Visibility = Visibility.Visible;
                            Next_Button.IsEnabled = false;
                            Title_Change(Assistant_Position, false);
                            Assistant_Position = 1;
                            break;
                        case "Next_Button":
                            ProgressBarBox.Value = 0;
                            Panel_3.Visibility = Visibility.Visible;
                            Title_Change(Assistant_Position, true);
                            // Parameters are pushed to Product_Management before the connection
                            // starts, so the scan uses the values just entered.
                            Set_Parameter_Apply();
                            // Both buttons stay disabled until a Timer_Handler outcome re-enables
                            // one of them.
                            Previous_Button.IsEnabled = false;
                            Next_Button.IsEnabled = false;
                            // Queued rather than called directly, so the timer and worker thread
                            // start only after this click handler has returned.
                            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Access_Delegate(Access_Product_Management));
                            Assistant_Position = 3;
                            break;
                    }
                    break;
                case 3:
                    Panel_3.Visibility = Visibility.Hidden;
                    switch (((System.Windows.Controls.Button)sender).Name)
                    {
                        // Previous is enabled at step 3 only by Treatment_Scan_Failure.
                        case "Previous_Button":
                            Panel_2.Visibility = Visibility.Visible;
                            Next_Button.IsEnabled = true;
                            Title_Change(Assistant_Position, false);
                            Assistant_Position = 2;
                            break;
                        // Next is enabled at step 3 only by Treatment_Scan_Success, which also
                        // relabels it Finish.
                        case "Next_Button":
                            DialogResult = true;
                            Close();
                            break;
                    }
                    break;
            }
        }

        private void Init_Product_Panel()
        {
            Product_List_Container.FontSize = 16;
            Product_List_Container.FontWeight = FontWeights.Bold;

            // With no products, one placeholder label is listed and Next is disabled, so the
            // wizard cannot leave step 0.
            if (Product_Management.List_Product().Count == 0)
            {
                Label No_Product = new Label
                {
                    Name = "No_Product",
                    Content = "No product available",
                    Margin = new Thickness(2),
                    Width = 180,
                    Height = 30,
                    FontSize = 16,
                    FontWeight = FontWeights.Bold
                };
                Product_List_Container.Items.Add(No_Product);
                Next_Button.IsEnabled = false;
            }
            else
            {
                // Groups display names by display_order, while Display_Translator maps each
                // display name back to its product key.
                Dictionary<int, List<string>> Display_Order_List = new Dictionary<int, List<string>>();
                Dictionary<string, string> Display_Translator = new Dictionary<string, string>();

                foreach (string Product_Name in Product_Management.List_Product())
                {
                    ZENMETRO_Header Value = Product_Management.Display_Parameters(Product_Name);
                    // Products whose Display_Parameters returns null are not listed.
                    if (Value != null)
                    {
                        if (Display_Order_List.ContainsKey(Value.display_order))
                        {
                            Display_Order_List[Value.display_order].Add(Value.display_name);
                        }
                        else
                        {
                            Display_Order_List.Add(Value.display_order, new List<string>() { Value.display_name });
                        }
                        // Dictionary.Add throws ArgumentException if two products share a
                        // display_name.
                        Display_Translator.Add(Value.display_name, Product_Name);
                    }
                }
                // Orders are sorted ascending, then names alphabetically within each order:
                // {2:[Beta, Alpha], 1:[Gamma]} lists Gamma, Alpha, Beta.
                List<int> Displayed_Orders_List = Display_Order_List.Keys.ToList();
                Displayed_Orders_List.Sort();

                foreach (var Order in Displayed_Orders_List)
                {
                    var Product_Description_List = Display_Order_List[Order];
                    Product_Description_List.Sort();
                    foreach (string Description in Product_Description_List)
                    {
                        Label Product = new Label
                        {
                            Name = Display_Translator[Description],
                            Content = Description,
                            Margin = new Thickness(2),                           
                            Height = 30,
                            FontSize = 16,
                            FontWeight = FontWeights.Bold
                        };
                        Product_List_Container.Items.Add(Product);
                    } 
                }        
            }
            // Preselects the first entry, which is the placeholder label when no product exists.
            Product_List_Container.SelectedIndex = 0;
        }

        private string getSelectedProductname()
        {
            // Relies on Init_Product_Panel having preselected a Label.
            return ((Label)Product_List_Container.SelectedItem).Name;
        }

        private void Title_Change(int Position, bool Next_Defilement)
        {
            int New_Position;
            // Moves the highlight one step forward or back: Position 1 forward grays title 1 and
            // bolds title 2. Callers pass the old position before updating Assistant_Position.
            if (Next_Defilement)
            {
                New_Position = Position + 1;
            }
            else
            {
                New_Position = Position - 1;
            }
            ((TextBlock)Step_Container.Children[Position]).FontWeight = FontWeights.Normal;
            ((TextBlock)Step_Container.Children[Position]).Foreground = Brushes.Gray;
            ((TextBlock)Step_Container.Children[New_Position]).FontWeight = FontWeights.Bold;
            ((TextBlock)Step_Container.Children[New_Position]).Foreground = Brushes.Black;
        }

        private void Parameter_Display_Boxes(bool Scan_Parameters)
        {
            // Cleared first so that switching between Search and Manual never stacks both
            // parameter sets.
            Parameter_Container.Children.Clear();
            foreach (string Name in Product_Management.List_Services(Scan_Parameters))
            {
                string Style = Product_Management.Service_Information(Name, Service_Information_Type.INIT_TYPE);
                // "Entier" services get an integer editor holding the current VALUE and
                // MIN_VALUE/MAX_VALUE bounds parsed by Convert.ToInt64, which returns 0 for null
                // and throws FormatException on non-numeric text. Every other type offers
                // Service_Values and starts at DEFAULT_VALUE.
                if (Style == "Entier")
                {
                    Parameter_Container.Children.Add(new Command_Register(Name)
                    {
                        Register_Type = Style,
                        Label = Product_Management.Service_Information(Name, Service_Information_Type.LABEL),
                        Description = Product_Management.Service_Information(Name, Service_Information_Type.DESCRIPTION),
                        Margin = new Thickness(10),
                        Value = Product_Management.Service_Information(Name, Service_Information_Type.VALUE),
                        MinValue = Convert.ToInt64(Product_Management.Service_Information(Name, Service_Information_Type.MIN_VALUE)),
                        MaxValue = Convert.ToInt64(Product_Management.Service_Information(Name, Service_Information_Type.MAX_VALUE))
                    });
                }
                else
                {
                    Parameter_Container.Children.Add(new Command_Register(Name)
                    {
                        Register_Type = Style,
                        Label = Product_Management.Service_Information(Name, Service_Information_Type.LABEL),
                        Description = Product_Management.Service_Information(Name, Service_Information_Type.DESCRIPTION),
                        Display_Values = Product_Management.Service_Values(Name),
                        Margin = new Thickness(10),
                        Value = Product_Management.Service_Information(Name, Service_Information_Type.DEFAULT_VALUE)
                    });
                }
            }
        }

        private void Set_Parameter_Apply()
        {
            // Flattens the editors into alternating name/value entries in display order: registers
            // A=9600 and B=Even give [A, 9600, B, Even].
            List<string> Data_Queue = new List<string>();
            foreach (Command_Register Command_Register in Parameter_Container.Children)
            {
                Data_Queue.Add(Command_Register.Register_Name);
                Data_Queue.Add(Command_Register.Value);
            }
            Product_Management.Setup_Port_Parameters(Data_Queue);
        }

        private void Handler_Access_Product()
        {
            // Runs on Thread_Access; subscribing before Product_Access lets progress from the
            // whole scan reach the window.
            Product_Management.ZENMETRO_Initialization.ScanProgressEvent += OnScanProgressEvent;
            Product_Management.Product_Access();  
        }

        public void OnScanProgressEvent(string baudrate, string data_bits, string parity, string stop_bits, byte cmd_mode_in)
        {
            // The array order must match OnScanProgressEvent2's parameters; Dispatcher.Invoke
            // blocks the worker until the UI thread has shown the values.
            object[] PackedParameters = new object[5];
            PackedParameters[0] = baudrate;
            PackedParameters[1] = data_bits;
            PackedParameters[2] = parity;
            PackedParameters[3] = stop_bits;
            PackedParameters[4] = cmd_mode_in;
            // on appelle la fonction OnScanProgressEvent2 du Thread UI via le dispatcher, avec les paramètres passés par l'event
            this.Dispatcher.Invoke(new ZENMETRO_Header.ScanProgressEventHandler(OnScanProgressEvent2), PackedParameters);
        }

        public void OnScanProgressEvent2(string baudrate, string data_bits, string parity, string stop_bits, byte cmd_mode_in)
        {
            // on peut maintenant faire de l'affichage.
            String Str;
            // For 9600, 8, None, 1 with cmd_mode_in 43 this shows "9600-8-None-1 - command mode
            // char = 43"; the byte is appended as a number, and zero appends nothing.
            Str = (baudrate + "-" + data_bits + "-" + parity + "-" + stop_bits);
            if (cmd_mode_in != 0)
                Str = Str + " - command mode char = " + cmd_mode_in;
            Scan_Status_Display.Content = Str;
        }

        private void Closer_Cleaner(object sender, EventArgs Args)
        {
            // Background work is stopped first so that neither the worker nor the timer touches
            // the window after it closes.
            if (Thread_Access != null && Thread_Access.IsAlive)
            {
                Thread_Access.Abort();
            }
            if (Timer_Refreshment != null)
            {
                Timer_Refreshment.Dispose();
            }
            // Disposes only when DialogResult was set to false, as Cancel_Click does; Finish sets
            // true and leaves Product_Management to the caller.
            if (DialogResult == false) Product_Management.Dispose(false);
        }

        private void Access_Product_Management()
        {
            // First status check after 10 ms, then every 50 ms on a thread-pool thread.
            Timer_Refreshment = new Timer(Timer_Handler, null, 10, 50);

            // Product_Access runs off the UI thread so the dispatcher stays free for the timer
            // callbacks and the PIN dialog.
            Thread_Access = new Thread(Handler_Access_Product);
            Thread_Access.Start();
        }

        private void Timer_Handler(Object StateInfo)
        {
            // Final statuses stop the timer with Change before queuing the UI outcome and
            // disposing it, so no later tick is scheduled after the result.
            switch (Product_Management.Get_Status())
            {
                case Status_Product_enum.PRODUCT_READY:
                    Timer_Refreshment.Change(Timeout.Infinite, Timeout.Infinite);
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Timer_Treatment_Delegate(Treatment_Scan_Success));
                    Timer_Refreshment.Dispose();
                    break;
                case Status_Product_enum.NO_PRODUCT_RESPONSE:
                case Status_Product_enum.SOFTWARE_PROBLEM:
                case Status_Product_enum.COMMUNICATION_PROBLEM:
                case Status_Product_enum.HEADER_FILE_LOADING_PROBLEM:
                case Status_Product_enum.CONFIGURATION_FILE_LOADING_PROBLEM:
                case Status_Product_enum.INCOMPATIBLE_SOFTWARE_VERSION:
                case Status_Product_enum.INCOMPATIBLE_PRODUCT:
                    Timer_Refreshment.Change(Timeout.Infinite, Timeout.Infinite);
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Timer_Treatment_Delegate(Treatment_Scan_Failure));
                    Timer_Refreshment.Dispose();
                    break;
                case Status_Product_enum.PIN_CODE_REQUEST:
                    // A PIN request stops the timer without disposing it;
                    // Code_Pin_Window_Management then finishes the connection itself, and nothing
                    // here restarts the timer.
                    Timer_Refreshment.Change(Timeout.Infinite, 0);
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Timer_Treatment_Delegate(Code_Pin_Window_Management));
                    break;
                case Status_Product_enum.INITIALIZATION:
                case Status_Product_enum.PRODUCT_CONNECTION:
                // Any other status, including initialization and connection, only advances the
                // progress bar.
                default:
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Timer_Treatment_Delegate(Increment_Progress_Bar));
                    break;
            }
        }

        private void Increment_Progress_Bar()
        {
            Scan_Status_Display.Content = Product_Management.Get_String_Status();
            // Wraps at Maximum: with Maximum 100 the value goes 100, 0, then 1, so the bar keeps
            // cycling while the connection is in progress.
            if (ProgressBarBox.Value == ProgressBarBox.Maximum)
            {
                ProgressBarBox.Value = 0;
            }
            ProgressBarBox.Value++;
        }

        private void Treatment_Scan_Success()
        {
            ProgressBarBox.Value = ProgressBarBox.Maximum;
            Scan_Status_Display.Content = Product_Management.Get_String_Status();
            // The product's registers are read before Finish is offered.
            Product_Management.Global_Function_Management(Product_Global_Operation.GLOBAL_REGISTERS_READING);
            Next_Button.Content = "Finish";
            Next_Button.IsEnabled = true;
        }

        private void Treatment_Scan_Failure()
        {            
            Scan_Status_Display.Content = Product_Management.Get_String_Status();
            // Only Previous is re-enabled, so the user must go back to step 2 to change settings
            // and retry.
            Previous_Button.IsEnabled = true;
        }

        private void Code_Pin_Window_Management()
        {
            bool? result;
            bool Code_Pin_Response = false;
            Scan_Status_Display.Content = Product_Management.Get_String_Status();
            // Reopens the PIN dialog while the user confirms it and the PIN is rejected;
            // cancelling the dialog ends the loop with Code_Pin_Response still false.
            do
            {               
                Code_Pin_Window CodePin_Window = new Code_Pin_Window { Owner = Window.GetWindow(this) };
                result = CodePin_Window.ShowDialog();

                if (result == true) Code_Pin_Response = Product_Management.Disable_Code_Pin(CodePin_Window.PIN_Code);
            }while ((!Code_Pin_Response || (null == result)) && ((bool)result));

            Scan_Status_Display.Content = Product_Management.Get_String_Status();
            
            // The connection continues only if the accepted PIN left the product at
            // FIRWARE_VERSION_READING; Finalize_Initialization then decides success or failure.
            // Every other status, including a cancelled PIN entry, counts as failure.
            if (Product_Management.Get_Status() == Status_Product_enum.FIRWARE_VERSION_READING)
            {
                Product_Management.Finalize_Initialization();
                if(Product_Management.Get_Status() == Status_Product_enum.PRODUCT_READY) Treatment_Scan_Success();
                else Treatment_Scan_Failure();
            }
            else Treatment_Scan_Failure();
        }
    }
}
#pragma warning restore CS1591
