/*
 * Pairs two products as side-by-side text terminals. Text typed into either box is cut from each
 * TextChange and sent to that box's product, and a polling thread reads both products and queues
 * appends to the boxes through Dispatcher.BeginInvoke. While received text is appended, the shared
 * TextChanged handler is detached so that it is not sent back. Close_Treatment disconnects product
 * 1 when it is a Bluetooth product, disposes both products, aborts the polling thread and removes
 * the tab.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using Business_Layer_ZENMETRO;
using System.Threading;
using System.Windows;
using System.IO;
using System.Diagnostics;
using System.Windows.Input;

namespace Logiciel_ZENMETRO_IHM
{
    // <summary>
    // Logique d'interaction pour TabItem_QuickStart.xaml
    // </summary>
    public partial class TabItem_QuickStart : TabItem
    {
        // Thread
        private Thread Thread_Refresh_Communication_Panels;
        /// <summary>
        /// One string-taking delegate type is used for all four dispatch targets, which the
        /// constructor builds once so that each dispatch reuses them.
        /// </summary>
        private delegate void Treatment_Data_On_Communication(string Data);
        private Treatment_Data_On_Communication Delegate_Write_Data1;
        private Treatment_Data_On_Communication Delegate_Write_Data2;
        private Treatment_Data_On_Communication Delegate_Read_Data1;
        private Treatment_Data_On_Communication Delegate_Read_Data2;

        // Product
        public Interface_Business_ZENMETRO ProductManagement1 { get; private set; }
        /// <summary>
        /// Product 2 gets only a label, a communication box and a clear button. The picture, web
        /// link and Bluetooth disconnect all use ProductManagement1.
        /// </summary>
        public Interface_Business_ZENMETRO ProductManagement2 { get; private set; }

        // Contructeur
        public TabItem_QuickStart()
        {
            // Only loads the XAML: no products, handlers or polling thread are set up.
            InitializeComponent();
        }

        // Constructeur
        public TabItem_QuickStart(Interface_Business_ZENMETRO Product_Management1, Interface_Business_ZENMETRO Product_Management2)
        {
            InitializeComponent();

            // Header
            Header_TabItem Header = new Header_TabItem(this) { Title = "Quick Start" };
            this.Header = Header;

            // UI Initialisation
            ProductManagement1 = Product_Management1;
            ProductManagement2 = Product_Management2;

            // Label write
            Information_Product1_Box.Content = ProductManagement1.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.COMMUNICATION_INFORMATION, Serial_Parameter.PORT_NAME)[0] + " : " + ProductManagement1.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.PRODUCT_NAME, Serial_Parameter.PORT_NAME)[0];
            // Each label reads "<first communication information value> : <first product name
            // value>" for its product.
            Information_Product2_Box.Content = ProductManagement2.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.COMMUNICATION_INFORMATION, Serial_Parameter.PORT_NAME)[0] + " : " + ProductManagement2.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.PRODUCT_NAME, Serial_Parameter.PORT_NAME)[0];

            // Event
            Communication_Box_Product1.TextChanged += TextChanged_On_Writing_Box;
            // Both boxes share one handler, which tells them apart by the control's Name.
            Communication_Box_Product2.TextChanged += TextChanged_On_Writing_Box;
            Clear_Window1_Button.Click += Handler_Treatment_Clear_Window1;
            Clear_Window2_Button.Click += Handler_Treatment_Clear_Window2;

            // Delegate
            this.Delegate_Read_Data1 = new Treatment_Data_On_Communication(Handler_Treatment_Read_Data1);
            this.Delegate_Read_Data2 = new Treatment_Data_On_Communication(Handler_Treatment_Read_Data2);
            this.Delegate_Write_Data1 = new Treatment_Data_On_Communication(Handler_Treatment_Write_Data1);
            this.Delegate_Write_Data2 = new Treatment_Data_On_Communication(Handler_Treatment_Write_Data2);

            // Image
            Picture_Initialization();

            // Created without IsBackground, so it is a foreground thread. It starts only after the
            // delegates it dispatches to exist, and Close_Treatment aborts it.
            Thread_Refresh_Communication_Panels = new Thread(CallBack_Read_Data);
            Thread_Refresh_Communication_Panels.Start();
        }

        // Images
        private void Picture_Initialization()
        {
            // Change image
            BitmapImage Picture_Product = new BitmapImage();
            // Same loading as in the configuration tab, but from product 1's picture and link. Any
            // exception leaves the image and click handler unset.
            Picture_Product.BeginInit();
            try
            {
                Picture_Product.UriSource = new Uri(Path.Combine(Business_Layer_ZENMETRO.Options_Class.Picture_Library_Folder, ProductManagement1.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.PRODUCT_PICTURE, Serial_Parameter.PORT_NAME)[0]));
                Picture_Product.DecodePixelWidth = 500;
                Picture_Product.EndInit();

                Product_Picture.Source = Picture_Product;

                if (ProductManagement1.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.INTERNET_LINK, Serial_Parameter.PORT_NAME)[0] != "")
                {
                    Product_Picture.MouseDown += new MouseButtonEventHandler(Handler_Web_Connection);
                    Product_Picture.ToolTip = "Click to access product web page";
                    Product_Picture.Cursor = Cursors.Hand;
                }
            }
            catch { }
        }

        // Lien internet
        private void Handler_Web_Connection(object sender, System.Windows.Input.MouseEventArgs Args)
        {
            // Only a left-button press opens product 1's link, and any failure from Process.Start
            // is ignored.
            if (Args.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                try
                {
                    Process.Start(ProductManagement1.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.INTERNET_LINK, Serial_Parameter.PORT_NAME)[0]);
                }
                catch { }
            }
        }

        // Close treatment
        public void Close_Treatment()
        {
            // Only product 1 is checked. It gets DISCONNECT_BLUETOOTH with an empty list when its
            // first category value is exactly "BLUETOOTH".
            if (ProductManagement1.Description_Product(Business_Layer_ZENMETRO.Product_Information_Type.PRODUCT_CATEGORY, Serial_Parameter.PORT_NAME)[0] == "BLUETOOTH")
            {
                ProductManagement1.Bluetooth_Function_Management(Bluetooth_Operation.DISCONNECT_BLUETOOTH, new System.Collections.Generic.List<string>());
            }

            // Abort product
            ProductManagement1.Dispose(false);
            // Both products are disposed with false, and the results are not checked. The polling
            // thread is aborted only after that.
            ProductManagement2.Dispose(false);

            // Thread desctruction
            Thread_Refresh_Communication_Panels.Abort();

            // Close window
            ((TabControl)this.Parent).Items.Remove(this);
        }

        // Communication box text
        private void TextChanged_On_Writing_Box(object sender, TextChangedEventArgs Args)
        {
            // Each change is cut from the text after the edit, starting at its Offset with its
            // AddedLength characters. For example, typing "b" after "a" gives Offset 1 and
            // AddedLength 1, which sends "b". A deletion has AddedLength 0 and sends an empty
            // string. Substring errors are ignored.
            string TextModif = ((TextBox)sender).Text;

            switch (((TextBox)sender).Name)
            {
                case "Communication_Box_Product1":
                    { 
                        foreach (TextChange TextHist in Args.Changes)
                        {
                            try
                            {
                                // Invoke is called from the UI thread here, so the write runs at
                                // once, before the next change is processed.
                                this.Dispatcher.Invoke(Delegate_Write_Data1, TextModif.Substring(TextHist.Offset, TextHist.AddedLength));
                            }
                            catch { }
                        }
                        break;
                    }
                case "Communication_Box_Product2":
                    {
                        foreach (TextChange TextHist in Args.Changes)
                        {
                            try
                            {
                                this.Dispatcher.Invoke(Delegate_Write_Data2, TextModif.Substring(TextHist.Offset, TextHist.AddedLength));
                            }
                            catch { }
                        }
                        break;
                    }
            }
        }

        // Write data 1
        private void Handler_Treatment_Write_Data1(string Text_To_Write)
        {
            // Sends the fragment to product 1 and enables the clear button, even when the fragment
            // is empty.
            ProductManagement1.Send_Data(Text_To_Write);
            Clear_Window1_Button.IsEnabled = true;
        }

        // Write data 2
        private void Handler_Treatment_Write_Data2(string Text_To_Write)
        {
            ProductManagement2.Send_Data(Text_To_Write);
            Clear_Window2_Button.IsEnabled = true;
        }

        // Callback
        private void CallBack_Read_Data()
        {
            while (true)
            {
                // Each pass reads both products once in turn, queues both appends without waiting
                // for the UI, then sleeps 1 ms.
                this.Dispatcher.BeginInvoke(Delegate_Read_Data1, ProductManagement1.Receive_Data());
                this.Dispatcher.BeginInvoke(Delegate_Read_Data2, ProductManagement2.Receive_Data());

                Thread.Sleep(1);
            }
        }

        // Read data 1
        private void Handler_Treatment_Read_Data1(string Read_Text)
        {
            // Detaching first means the appended text raises no TextChanged on this handler, so
            // received data is not sent back to product 1 as typed input.
            Communication_Box_Product1.TextChanged -= TextChanged_On_Writing_Box;

            Communication_Box_Product1.AppendText(Read_Text);
            Communication_Box_Product1.ScrollToEnd();

            // The clear button is only ever enabled here, never disabled, so an empty read leaves
            // its state as it was.
            if (Communication_Box_Product1.Text.Length != 0)
            {
                Clear_Window1_Button.IsEnabled = true;
            }

            Communication_Box_Product1.TextChanged += TextChanged_On_Writing_Box;
        }

        // Read data 2
        private void Handler_Treatment_Read_Data2(string Read_Text)
        {
            Communication_Box_Product2.TextChanged -= TextChanged_On_Writing_Box;

            Communication_Box_Product2.AppendText(Read_Text);
            Communication_Box_Product2.ScrollToEnd();

            if (Communication_Box_Product2.Text.Length != 0)
            {
                Clear_Window2_Button.IsEnabled = true;
            }

            Communication_Box_Product2.TextChanged += TextChanged_On_Writing_Box;
        }

        // Clear window1
        private void Handler_Treatment_Clear_Window1(Object sender, RoutedEventArgs Args)
        {
            // Clear raises TextChanged while the handler is attached. Its change has AddedLength
            // 0, so an empty string goes to product 1 and the button is briefly re-enabled before
            // the next line disables it.
            Communication_Box_Product1.Clear();
            Clear_Window1_Button.IsEnabled = false;
        }

        // Clear window2
        private void Handler_Treatment_Clear_Window2(Object sender, RoutedEventArgs Args)
        {
            // Same as window 1: Clear sends an empty string to product 2, then the button is
            // disabled.
            Communication_Box_Product2.Clear();
            Clear_Window2_Button.IsEnabled = false;
        }
    }
}
