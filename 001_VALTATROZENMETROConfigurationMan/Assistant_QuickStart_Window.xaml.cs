/*
 * Drives a five-step wizard window that sets up two devices of the same selected product, one
 * after the other. A single step counter, from 0 to 4, is moved back or forward by one shared
 * Previous/Next handler. That handler swaps panels, highlights the matching header title and
 * pushes the parameter widgets' values into the current device's business object. Entering step 2
 * or 4 queues a call that starts a background access thread and a polling timer. Every 50 ms the
 * timer reads the device status and passes progress, success, failure or a PIN prompt back to the
 * UI thread. Finish saves registers on both devices, and closing with a false DialogResult
 * disposes both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Business_Layer_ZENMETRO;

namespace Logiciel_ZENMETRO_IHM 
{
    /// <summary>
    /// Logique d'interaction pour Assistant_QuickStart_Window.xaml
    /// </summary>
    public partial class Assistant_QuickStart_Window : Window
    {
        /// <summary>
        /// Business object for device 1. It is created together with the device 2 object, and both
        /// receive the same product name when the user leaves step 0.
        /// </summary>
        public Interface_Business_ZENMETRO Product_Management1 { get; private set; }
        public Interface_Business_ZENMETRO Product_Management2 { get; private set; }

        /// <summary>
        /// One title per wizard step. The index of each entry equals the Assistant_Position value
        /// of that step, and Title_Change relies on this when it indexes Step_Container's children.
        /// </summary>
        private String[] PanelTitle_List = { "I. Product Selection", "II. Device 1 : Parameter ", "III. Device 1 : Connection", "IV. Device 2 : Parameter", "V. Device 2 : Connection" };

        /// <summary>
        /// Current wizard step, from 0 to 4. It starts at 0 and is written only by
        /// Assistant_Moving. Display_Product_Status and Treatment_Scan_Success read it to tell
        /// whether device 1 (step 2) or device 2 (step 4) is being scanned.
        /// </summary>
        private Int16 Assistant_Position;

        /// <summary>
        /// Wraps Access_Product_Management so it can be queued on the dispatcher with the device
        /// number as its argument.
        /// </summary>
        private Access_Delegate MyDelegate;

        /// <summary>
        /// Thread running Product_Access for the device being scanned. It is replaced at each scan
        /// and aborted in Closer_Cleaner if still alive.
        /// </summary>
        private Thread Thread_Access;
        /// <summary>
        /// Polling timer for the current scan. It first fires 10 ms after creation and then every
        /// 50 ms. The status handlers pause it with Change(Infinite) and dispose it on end states.
        /// </summary>
        private System.Threading.Timer Timer_Refreshment;

        //##########################################################################################
        //####                            Constructor                                           ####
        //##########################################################################################
        public Assistant_QuickStart_Window()
        {
            this.InitializeComponent();

            Product_Management1 = new Interface_Business_ZENMETRO();
            Product_Management2 = new Interface_Business_ZENMETRO();

            this.Cancel_Button.Click += new RoutedEventHandler(this.Cancel_Click);
            // Both buttons share one handler, which tells them apart by the sender's Name inside
            // each step.
            this.Previous_Button.Click += new RoutedEventHandler(Assistant_Moving);
            this.Next_Button.Click += new RoutedEventHandler(Assistant_Moving);
            this.Product_List_Container.SelectionChanged += new SelectionChangedEventHandler(productListSelect);
            this.Closed += new EventHandler(Closer_Cleaner);

            this.MyDelegate = new Access_Delegate(Access_Product_Management);

            // The header must exist before any call to Title_Change, which indexes
            // Step_Container's children by step number.
            Initialize_Header();
            // Fills the product list and selects index 0. The selection handler, hooked above,
            // then sets whether Next is enabled.
            Init_Product_Panel();
        }

        private void Initialize_Header()
        {
            // Adds one grey, disabled TextBlock per title, so child i of Step_Container stands for
            // step i.
            foreach (String s in PanelTitle_List)
            {
                TextBlock T = new TextBlock();
                T.Text = s;
                T.Margin = new Thickness(3);
                T.IsEnabled = false;
                T.FontSize = 13;
                T.Foreground = Brushes.Gray;

                this.Step_Container.Children.Add(T);
            }
            ((TextBlock) this.Step_Container.Children[0]).Foreground = Brushes.Black;
            ((TextBlock) this.Step_Container.Children[0]).FontWeight = FontWeights.Bold;
            // Only the first step starts highlighted and enabled.
            this.Step_Container.Children[0].IsEnabled = true;
        }

        //#########################################################################################
        //####                         Event handler Assistant_QuickStart_Window.xaml  ####
        //#########################################################################################
        private void Cancel_Click(Object sender, RoutedEventArgs Args)
        {
            // With DialogResult false, Closer_Cleaner disposes both business objects when the
            // window closes.
            this.DialogResult = false;
            this.Close();
        }

        private void Assistant_Moving(Object sender, RoutedEventArgs Args)
        {
            // Each case handles the step being left. The step counter is updated after
            // Title_Change, so Title_Change receives the old step.
            switch (Assistant_Position)
            {
                // Step 0 does not check which button was pressed and always moves forward to
                // device 1's parameters.
                case 0:
                    this.Panel_0.Visibility = Visibility.Hidden;
                    this.Panel_2.Visibility = Visibility.Visible;
                    this.Next_Button.IsEnabled = true;
                    this.Previous_Button.IsEnabled = true;

                    this.Title_Change(Assistant_Position, true);

                    // Both devices get the same product key, which is the selected label's Name
                    // and not its displayed text.
                    this.Product_Management1.Select_Product(getSelectedProductname());
                    this.Product_Management2.Select_Product(getSelectedProductname());
                    // Builds the widgets from device 1's services. Set_Parameter_Apply later reads
                    // its values from these widgets.
                    this.Parameter_Display_Boxes(Product_Management1);

                    this.Port_Selection_Label.Content = "Choose port COM for device 1";
                    Assistant_Position = 1;
                    break;

                case 1:
                    this.Panel_2.Visibility = Visibility.Hidden;
                    // Panel_2 is hidden first. Previous then returns to product selection, and
                    // Next moves on to the scan panel.
                    switch (((Button) sender).Name)
                    {
                        case "Previous_Button":
                            this.Panel_0.Visibility = Visibility.Visible;
                            this.Next_Button.IsEnabled = true;
                            this.Previous_Button.IsEnabled = false;

                            this.Title_Change(Assistant_Position, false);
                            Assistant_Position = 0;
                            break;

                        case "Next_Button":
                            // Resets the progress bar before the scan panel is shown.
                            this.ProgressBarBox.Value = 0;
                            this.Panel_3.Visibility = Visibility.Visible;

                            this.Title_Change(Assistant_Position, true);
                            // Device 1's parameters are applied now, before the queued delegate
                            // starts its access thread.
                            this.Set_Parameter_Apply(0);

                            // Both buttons stay disabled until the timer's success or failure path
                            // enables one of them again.
                            this.Previous_Button.IsEnabled = false;
                            this.Next_Button.IsEnabled = false;

                            // The call is queued rather than made directly, so the timer and
                            // thread start after this handler returns. Argument 0 selects device
                            // 1.
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, this.MyDelegate, 0);
                            Assistant_Position = 2;
                            break;

                        default:
                            break;
                    }
                    break;

                // Leaving the scan panel in either direction shows Panel_2 again after the inner
                // switch.
                case 2:
                    this.Panel_3.Visibility = Visibility.Hidden;

                    switch (((Button)sender).Name)
                    {
                        case "Previous_Button":
                            // Going back keeps the widgets already built for device 1, since
                            // Parameter_Display_Boxes is not called on this path.
                            this.Title_Change(Assistant_Position, false);

                            this.Next_Button.IsEnabled = true;
                            Assistant_Position = 1;
                            break;

                        case "Next_Button":
                            this.Title_Change(Assistant_Position, true);

                            // Replaces device 1's widgets with those built from device 2's
                            // services.
                            this.Parameter_Display_Boxes(Product_Management2);

                            this.Port_Selection_Label.Content = "Choose port COM for device 2";
                            Assistant_Position = 3;
                            break;

                        default:
                            break;
                    }
                    this.Panel_2.Visibility = Visibility.Visible;
                    break;

                case 3:
                    this.Panel_2.Visibility = Visibility.Hidden;
                    switch (((Button)sender).Name)
                    {
                        case "Previous_Button":
                            this.Panel_2.Visibility = Visibility.Visible;
                            this.Next_Button.IsEnabled = true;

                            this.Title_Change(Assistant_Position, false);
                            Assistant_Position = 2;
                            break;

                        case "Next_Button":
                            this.ProgressBarBox.Value = 0;
                            this.Panel_3.Visibility = Visibility.Visible;

                            this.Title_Change(Assistant_Position, true);
                            // Applies device 2's parameters. Argument 1 in the queued call selects
                            // device 2.
                            this.Set_Parameter_Apply(1);

                            this.Previous_Button.IsEnabled = false;
                            this.Next_Button.IsEnabled = false;

                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, this.MyDelegate, 1);
                            Assistant_Position = 4;
                            break;

                        default:
                            break;
                    }
                    break;

                // At the last step, Next only becomes enabled through Treatment_Scan_Success, so
                // Finish follows a successful device 2 scan.
                case 4:
                    switch (((Button)sender).Name)
                    {
                        case "Previous_Button":
                            this.Panel_3.Visibility = Visibility.Hidden;
                            this.Panel_2.Visibility = Visibility.Visible;
                            this.Next_Button.IsEnabled = true;
                            this.Previous_Button.IsEnabled = false;

                            this.Title_Change(Assistant_Position, false);
                            Assistant_Position = 3;
                            break;

                        case "Next_Button":
                            // DialogResult true keeps Closer_Cleaner from disposing the business
                            // objects. Both devices then save their registers.
                            this.DialogResult = true;
                            this.Product_Management1.Global_Function_Management(Product_Global_Operation.SAVE_REGISTERS);
                            this.Product_Management2.Global_Function_Management(Product_Global_Operation.SAVE_REGISTERS);

                            this.Close();
                            break;
                    }
                    break;

                default:
                    break;
            }
        }

        //##########################################################################################
        //####           Event handler about product selection in Panel(0)                      ####
        //##########################################################################################
        private void SelectInProductList(Object sender, SelectionChangedEventArgs args)
        {
            ListBoxItem Tmp = (sender as ListBox).SelectedItem as ListBoxItem;
            Tmp.Content.ToString();
        }

        private void Init_Product_Panel()
        {
            Product_List_Container.FontSize = 16;
            Product_List_Container.FontWeight = FontWeights.Bold;

            // With no products, a single placeholder named "No_Product" is added.
            // productListSelect checks that name to keep Next disabled.
            if (Product_Management1.List_Product().Count == 0)
            {
                Label Tmp = new Label();
                Tmp.Name = "No_Product";
                Tmp.Content = "No product available";
                Tmp.Margin = new Thickness(2, 2, 2, 2);
                Tmp.Width = 180;
                Tmp.Height = 30;
                Tmp.FontSize = 16;
                Tmp.FontWeight = FontWeights.Bold;
                this.Product_List_Container.Items.Add(Tmp);
            }
            else
            {
                // Groups display names by each product's display order, so the list can be sorted
                // by order first and by name second.
                Dictionary<int, List<String>> OrderUser = new Dictionary<int, List<String>>();
                // Maps a display name back to its product key. Dictionary.Add throws if two
                // products share a display name.
                Dictionary<String, String> NameFileCorrespondence = new Dictionary<String, String>();

                foreach (String Str in Product_Management1.List_Product())
                {
                    ZENMETRO_Header PH = Product_Management1.Display_Parameters(Str);
                    // Products whose header comes back null are left out of the list.
                    if(PH!=null)
                    {
                        if (OrderUser.ContainsKey(PH.display_order))
                        {
                            OrderUser[PH.display_order].Add(PH.display_name);
                        }
                        else
                        {
                            OrderUser.Add(PH.display_order, new List<string>() { PH.display_name });
                        }
                        NameFileCorrespondence.Add(PH.display_name, Str);
                    }
                }

                // Example: with groups {2: [B], 1: [C, A]}, the keys sort to 1, 2 and the names
                // inside each group sort, so the list shows A, C, B.
                List<Int32> OrderOrder = OrderUser.Keys.ToList();
                OrderOrder.Sort();

                foreach (Int32 I in OrderOrder)
                {
                    List<String> List = OrderUser[I];
                    List.Sort();
                    foreach (String S in List)
                    {
                        Label Tmp = new Label();
                        // The label's Name holds the product key, which getSelectedProductname
                        // reads back. Content holds the text shown to the user.
                        Tmp.Name = NameFileCorrespondence[S];
                        Tmp.Content = S;
                        Tmp.Margin = new Thickness(2, 2, 2, 2);
                        Tmp.Height = 30;
                        Tmp.FontSize = 16;
                        Tmp.FontWeight = FontWeights.Bold;
                        this.Product_List_Container.Items.Add(Tmp);
                    }
                }
            }

            this.Product_List_Container.SelectedIndex = 0;
        }
        private void productListSelect(object sender, RoutedEventArgs Args)
        {
            // Next is enabled for any real product and disabled for the placeholder.
            if (getSelectedProductname() != "No_Product")
            {
                this.Next_Button.IsEnabled = true;
            }
            else
            {
                this.Next_Button.IsEnabled = false;
            }
        }

        private String getSelectedProductname()
        {
            // Returns the label's Name, which is the product key. It expects an item to be
            // selected, which Init_Product_Panel sets up with SelectedIndex 0.
            return ((Label) this.Product_List_Container.SelectedItem).Name;
        }

        //##########################################################################################
        //####                            Header panel part                                     ####
        //##########################################################################################
        private void Title_Change(Int32 Position, bool Next_Defilement)
        {
            // Dims the step being left and highlights its neighbour. For example, Position 1 with
            // Next_Defilement false dims title 1 and highlights title 0.
            int PositionMoved;
            if (Next_Defilement == true)
            {
                PositionMoved = Position + 1;
            }
            else
            {
                PositionMoved = Position - 1;
            }

            ((TextBlock)this.Step_Container.Children[Position]).FontWeight = FontWeights.Normal;
            ((TextBlock)this.Step_Container.Children[Position]).Foreground = Brushes.Gray;

            ((TextBlock)this.Step_Container.Children[PositionMoved]).FontWeight = FontWeights.Bold;
            ((TextBlock)this.Step_Container.Children[PositionMoved]).Foreground = Brushes.Black;
        }

        //##########################################################################################
        //####                    Paramters definition of ZENMETRO panel part                        ####
        //##########################################################################################
        private void Parameter_Display_Boxes(Interface_Business_ZENMETRO Local_Product)
        {
            // Clears the previous widgets, so only the given device's services are shown.
            this.Parameter_Container.Children.Clear();
            foreach (string S in Local_Product.List_Services(true))
            {
                Command_Register C = new Command_Register(S);
                C.Register_Type = "Liste";
                C.Label = Local_Product.Service_Information(S, Service_Information_Type.LABEL);
                C.Description = Local_Product.Service_Information(S, Service_Information_Type.DESCRIPTION);
                // Each widget is built from the service's label, description and value list. Its
                // Register_Name and Value are read back by Set_Parameter_Apply.
                C.Display_Values = Local_Product.Service_Values(S);
                C.Margin = new Thickness(10);
                this.Parameter_Container.Children.Add(C);
            }
        }

        private void Set_Parameter_Apply(int Product_Number)
        {
            // Builds a flat list that alternates register name and value in widget order. For
            // example, two widgets give [name1, value1, name2, value2].
            List<String> Parameter_Operation = new List<String>();
            foreach (Command_Register Wdgt in this.Parameter_Container.Children)
            {
                Parameter_Operation.Add(Wdgt.Register_Name);
                Parameter_Operation.Add(Wdgt.Value);
            }

            // Product number 0 targets device 1 and 1 targets device 2. Any other value applies
            // nothing.
            switch (Product_Number)
            {
                case 0:
                    this.Product_Management1.Setup_Port_Parameters(Parameter_Operation);
                    break;

                case 1:
                    this.Product_Management2.Setup_Port_Parameters(Parameter_Operation);
                    break;

                default:
                    break;
            }
        }


        // Second panel
        private delegate void Access_Delegate(Int32 Product_Number);

        /// <summary>
        /// Runs on Thread_Access. The status it moves through is polled by Timer_Handler1.
        /// </summary>
        private void Handler_Access_Product1()
        {
            Product_Management1.Product_Access();
        }

        private void Handler_Access_Product2()
        {
            Product_Management2.Product_Access();
        }

        private void Closer_Cleaner(Object sender, EventArgs Args)
        {
            // Stops a scan that is still running and the polling timer before deciding whether to
            // dispose the devices.
            if(Thread_Access!= null && Thread_Access.IsAlive==true)
            {
                Thread_Access.Abort();
            }

            if (Timer_Refreshment != null)
            {
                Timer_Refreshment.Dispose();
            }

            // DialogResult is false after Cancel. After Finish it is true, and the devices are
            // kept.
            if(this.DialogResult == false)
            {
                Product_Management1.Dispose(false);
                Product_Management2.Dispose(false);
            }
        }

        /// <summary>
        /// Runs on the UI thread through the dispatcher. It creates the timer and thread for one
        /// device and starts the thread.
        /// </summary>
        private void Access_Product_Management(int Product_Number)
        {
            switch (Product_Number)
            {
                case 0:
                    // The timer callback runs on a thread-pool thread, so its handler must route
                    // UI work through the Dispatcher.
                    Timer_Refreshment = new System.Threading.Timer(this.Timer_Handler1, null, 10, 50);
                    Thread_Access = new System.Threading.Thread(Handler_Access_Product1);
                    break;

                case 1:
                    Timer_Refreshment = new System.Threading.Timer(this.Timer_Handler2, null, 10, 50);
                    Thread_Access = new System.Threading.Thread(Handler_Access_Product2);
                    break;

                default:
                    break;
            }
            Thread_Access.Start();
        }

        private delegate void Timer_Treatment_Delegate();

        private void Timer_Handler1(object StateInfo)
        {

            // Polls device 1's status on the timer thread. Every branch that touches the UI goes
            // through Dispatcher.BeginInvoke.
            switch (Product_Management1.Get_Status())
            {
            //cas product initialized
                case Status_Product_enum.PRODUCT_READY:
                    // Pauses polling first, so no further tick starts while the ready-state work
                    // below runs.
                    Timer_Refreshment.Change(Timeout.Infinite, 0);  // !Faire sauter le rafraichissement!

                    // Restores default registers and adjusts service S200 if the firmware string
                    // matches. It then reads all registers back, all before success is reported.
                    Product_Management1.Global_Function_Management(Product_Global_Operation.RESTORE_DEFAULT_REGISTER);
                    if (this.Product_Management1.Configuration_Management_Operation(Configuration_Operation.FIMRWARE_VERSION, "") == "VALTATRO53") //If VALTATRO53 => correction of output mode 
                    {
                        this.Product_Management1.Setup_Service_Value("S200", new List<String>() { "19" });
                    }
                    Product_Management1.Global_Function_Management(Product_Global_Operation.GLOBAL_REGISTERS_READING);

                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Timer_Treatment_Delegate(Treatment_Scan_Success));
                    // Disposing ends polling for this scan. The next scan creates a new timer.
                    Timer_Refreshment.Dispose();
                    break;

                //cas mandatory uploader require
                case Status_Product_enum.INCOMPATIBLE_SOFTWARE_VERSION:
                    Timer_Refreshment.Change(Timeout.Infinite, 0);  // !Faire sauter le rafraichissement!

                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Timer_Treatment_Delegate(Treatment_Scan_Failure));
                    Timer_Refreshment.Dispose();
                    break;

                //cas product uploading
                case Status_Product_enum.INCOMPATIBLE_PRODUCT:
                case Status_Product_enum.SOFTWARE_PROBLEM:
                case Status_Product_enum.CONFIGURATION_FILE_LOADING_PROBLEM:
                case Status_Product_enum.COMMUNICATION_PROBLEM:
                case Status_Product_enum.HEADER_FILE_LOADING_PROBLEM:
                case Status_Product_enum.NO_PRODUCT_RESPONSE:
                    Timer_Refreshment.Change(Timeout.Infinite, 0);  // !Faire sauter le rafraichissement!

                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Timer_Treatment_Delegate(Treatment_Scan_Failure));
                    Timer_Refreshment.Dispose();
                    break;

                // Cas need pin_code
                case Status_Product_enum.PIN_CODE_REQUEST:
                    // The PIN case only pauses the timer without disposing it.
                    // Code_Pin_Window_Management_1 can then restart it with Change(10, 50) once
                    // the PIN is accepted.
                    Timer_Refreshment.Change(Timeout.Infinite, 0);
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Timer_Treatment_Delegate(Code_Pin_Window_Management_1));
                    break;

                default:
                    // Any other status means the scan is still running, so the progress bar
                    // advances one step per tick.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Timer_Treatment_Delegate(Increment_Progress_Bar));
                    break;
            }
        }

        private void Timer_Handler2(object StateInfo)
        {
            // Same status handling as Timer_Handler1, applied to device 2. The ready state also
            // triggers the Bluetooth link step.
            switch (Product_Management2.Get_Status())
            {
                case Status_Product_enum.PRODUCT_READY:
                    Timer_Refreshment.Change(Timeout.Infinite, 0);  // !Faire sauter le rafraichissement!

                    Product_Management2.Global_Function_Management(Product_Global_Operation.RESTORE_DEFAULT_REGISTER);
                    if (this.Product_Management2.Configuration_Management_Operation(Configuration_Operation.FIMRWARE_VERSION, "") == "VALTATRO53") //If VALTATRO53 => correction of output mode 
                    {
                        this.Product_Management2.Setup_Service_Value("S200", new List<String>() { "19" });
                    }
                    Product_Management2.Global_Function_Management(Product_Global_Operation.GLOBAL_REGISTERS_READING);
                    
                    //We are in bluetooth case
                    if (Product_Management1.Description_Product(Product_Information_Type.PRODUCT_CATEGORY, Serial_Parameter.BAUDRATE)[0] == "BLUETOOTH")
                    {
                        // If device 1's category is BLUETOOTH, device 1 is told to connect to
                        // device 2's local Bluetooth address. This happens only once device 2 is
                        // ready.
                        Product_Management1.Bluetooth_Function_Management(Bluetooth_Operation.CONNECT_REMOTE, Product_Management2.Bluetooth_Function_Management(Bluetooth_Operation.LOCAL_BLUETOOTH_ADDRESS, new List<String>()));
                    }

                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Timer_Treatment_Delegate(Treatment_Scan_Success));
                    Timer_Refreshment.Dispose();
                    break;

                case Status_Product_enum.INCOMPATIBLE_SOFTWARE_VERSION:
                    Timer_Refreshment.Change(Timeout.Infinite, 0);  // !Faire sauter le rafraichissement!

                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Timer_Treatment_Delegate(Treatment_Scan_Failure));
                    Timer_Refreshment.Dispose();
                    break;

                case Status_Product_enum.INCOMPATIBLE_PRODUCT:
                case Status_Product_enum.SOFTWARE_PROBLEM:
                case Status_Product_enum.CONFIGURATION_FILE_LOADING_PROBLEM:
                case Status_Product_enum.COMMUNICATION_PROBLEM:
                case Status_Product_enum.HEADER_FILE_LOADING_PROBLEM:
                case Status_Product_enum.NO_PRODUCT_RESPONSE:
                    Timer_Refreshment.Change(Timeout.Infinite, 0);  // !Faire sauter le rafraichissement!

                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Timer_Treatment_Delegate(Treatment_Scan_Failure));
                    Timer_Refreshment.Dispose();
                    break;

                // Cas need pin_code
                case Status_Product_enum.PIN_CODE_REQUEST:
                    Timer_Refreshment.Change(Timeout.Infinite, 0);  // !Faire sauter le rafraichissement!
                    // Only pauses the timer, so Code_Pin_Window_Management_2 can restart it.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Timer_Treatment_Delegate(Code_Pin_Window_Management_2));
                    break;

                default:
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Timer_Treatment_Delegate(Increment_Progress_Bar));
                    break;
            }
        }

        /// <summary>
        /// Shows the current status, then moves the bar forward one step.
        /// </summary>
        private void Increment_Progress_Bar()
        {
            Display_Product_Status();
            // Wraps back to 0 when the bar is full, so it keeps cycling while the scan takes an
            // unknown time. For example, with Maximum 100, the tick after 100 shows 1.
            if (ProgressBarBox.Value == ProgressBarBox.Maximum)
            {
                ProgressBarBox.Value = 0;
            }

            ProgressBarBox.Value += 1;
        }

        private void Treatment_Scan_Success()
        {
            // Fills the bar to show that the scan finished.
            ProgressBarBox.Value = ProgressBarBox.Maximum;
            Display_Product_Status();

            // At step 4, Next is relabelled Finish. At step 2 it keeps its label and leads to
            // device 2's parameters.
            if (Assistant_Position == 4)
            {
                this.Next_Button.Content = "Finish";
            }
            Next_Button.IsEnabled = true;
        }

        private void Treatment_Scan_Failure()
        {
            Display_Product_Status();
            // Only Previous is enabled again, so the user can leave the scan panel but cannot move
            // forward.
            this.Previous_Button.IsEnabled = true;
        }

        private void Display_Product_Status()
        {
            // Chooses which device's status text to show from the current step. Other steps leave
            // the label unchanged.
            if (Assistant_Position == 2)
            {
                Scan_Status_Display.Content = this.Product_Management1.Get_String_Status();
            }
            if (Assistant_Position == 4)
            {
                Scan_Status_Display.Content = this.Product_Management2.Get_String_Status();
            }
        }

        private void Code_Pin_Window_Management_1()
        {
            // Runs on the UI thread, and ShowDialog blocks here. The loop repeats while the user
            // confirms but the PIN is rejected. Cancelling exits with PIN_Code_OK still false.
            bool? AllRight;
            bool PIN_Code_OK = false;
            
            this.Scan_Status_Display.Content = this.Product_Management1.Get_String_Status();
            
            do
            {

                Code_Pin_Window Win = new Code_Pin_Window();
                Win.Owner = Window.GetWindow(this);
                AllRight = Win.ShowDialog();
                
                if (AllRight == true)
                {
                    PIN_Code_OK = Product_Management1.Disable_Code_Pin(Win.PIN_Code);
                }
            }while(PIN_Code_OK == false && AllRight == true);
            
            this.Scan_Status_Display.Content = this.Product_Management1.Get_String_Status();

            // After the PIN step, only the firmware-reading status leads on to finishing
            // initialisation. Any other status, including after a cancel, is treated as failure.
            if (Product_Management1.Get_Status() == Status_Product_enum.FIRWARE_VERSION_READING)
            {
                Product_Management1.Finalize_Initialization();

                if (Product_Management1.Get_Status() == Status_Product_enum.PRODUCT_READY)
                {
                    // Restarts the paused timer. Its next tick sees PRODUCT_READY and runs the
                    // success path.
                    Timer_Refreshment.Change(10, 50);
                }
                else
                {
                    Treatment_Scan_Failure();
                }
            }
            else
            {
                Treatment_Scan_Failure();
            }
        }

        /// <summary>
        /// Same flow as Code_Pin_Window_Management_1, for device 2 and its timer.
        /// </summary>
        private void Code_Pin_Window_Management_2()
        {
            bool? AllRight;
            bool PIN_Code_OK = false;

            Scan_Status_Display.Content = this.Product_Management2.Get_String_Status();
            
            do
            {

                Code_Pin_Window Win = new Code_Pin_Window();
                Win.Owner = Window.GetWindow(this);
                AllRight = Win.ShowDialog();
                
                if (AllRight == true)
                {
                    PIN_Code_OK = Product_Management2.Disable_Code_Pin(Win.PIN_Code);
                }
            } while (PIN_Code_OK == false && AllRight == true);
            
            Scan_Status_Display.Content = this.Product_Management2.Get_String_Status();

            if (Product_Management2.Get_Status() == Status_Product_enum.FIRWARE_VERSION_READING)
            {
                Product_Management2.Finalize_Initialization();

                if (Product_Management2.Get_Status() == Status_Product_enum.PRODUCT_READY)
                {
                    Timer_Refreshment.Change(10, 50);
                }
                else
                {
                    Treatment_Scan_Failure();
                }
            }
            else
            {
                Treatment_Scan_Failure();
            }
        }
    }
}
