/*
 * Runs a two-way text terminal for one product. Characters typed into the text box are sent to the
 * product as they are added. A background thread keeps reading the product and posts each read to
 * the UI thread, which appends it to the same box. Received text and clearing are done with the
 * typing handler detached, so only what the user types is sent.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Business_Layer_ZENMETRO;

namespace Logiciel_ZENMETRO_IHM
{
    /// <summary>
    /// Terminal of one product
    /// </summary>
    public partial class Content_Communication : UserControl
    {
        #region Variables
        /// <summary>
        /// Set once by the constructor; every send and receive in this panel goes through it.
        /// </summary>
        public Interface_Business_ZENMETRO Product_Management { get; private set; }
        public Thread Thread_Refresh_Communication_Panel;
        private delegate void Treatment_Data_On_Communication(string Data);
        #endregion

        #region Constructor
        public Content_Communication(Interface_Business_ZENMETRO Product_Management)
        {
            InitializeComponent();
            this.Product_Management = Product_Management;

            // The header shows the port, then the product name, for example "COM3 : ZENMETRO Radio
            // modem".
            Information_Product_Box.Content = Product_Management.Description_Product(Product_Information_Type.COMMUNICATION_INFORMATION, Serial_Parameter.PORT_NAME)[0] + " : " + Product_Management.Description_Product(Product_Information_Type.PRODUCT_NAME, Serial_Parameter.PORT_NAME)[0];

            Communication_Box_Product.TextChanged += TextChanged_On_Writing_Box;
            Clear_Window_Button.Click += Handler_Treatment_Clear_Window;

            // Started at once and never stopped by this class; it keeps polling for as long as the
            // process runs.
            Thread_Refresh_Communication_Panel = new Thread(CallBack_Read_Data);
            Thread_Refresh_Communication_Panel.Start();
        }
        #endregion

        #region Event handler
        private void TextChanged_On_Writing_Box(object sender, TextChangedEventArgs Args)
        {
            foreach (TextChange TextHist in Args.Changes)
            {
                // Deletions add no characters and send nothing. Pasting "abc" at offset 10 sends
                // "abc" in one call, taken as Text.Substring(10, 3).
                if (TextHist.AddedLength != 0)
                {
                    Product_Management.Send_Data(Communication_Box_Product.Text.Substring(TextHist.Offset, TextHist.AddedLength));
                    Clear_Window_Button.IsEnabled = true;
                }
            }
        }

        private void CallBack_Read_Data()
        {
            while (true)
            {
                // Receive_Data runs on this thread and the result is queued to the UI thread,
                // since the text box may only be touched there. An empty read is queued too and
                // appends nothing.
                this.Dispatcher.BeginInvoke(new Treatment_Data_On_Communication(Handler_Treatment_Read_Data), Product_Management.Receive_Data());
                // The 1 ms pause keeps the loop from spinning at full speed between reads.
                Thread.Sleep(1);
            }
        }

        private void Handler_Treatment_Read_Data(string Read_Text)
        {
            // Without detaching, appended product text would raise TextChanged and be sent back to
            // the product as if typed.
            Communication_Box_Product.TextChanged -= TextChanged_On_Writing_Box;
            Communication_Box_Product.AppendText(Read_Text);
            Communication_Box_Product.ScrollToEnd();
            if (Communication_Box_Product.Text.Length != 0)
            {
                Clear_Window_Button.IsEnabled = true;
            }
            Communication_Box_Product.TextChanged += TextChanged_On_Writing_Box;
        }

        private void Handler_Treatment_Clear_Window(object sender, RoutedEventArgs Args)
        {
            // Clearing removes text only, adds none; the handler is still detached for it, and the
            // button stays disabled until new text arrives.
            Communication_Box_Product.TextChanged -= TextChanged_On_Writing_Box;
            Communication_Box_Product.Clear();
            Communication_Box_Product.TextChanged += TextChanged_On_Writing_Box;
            Clear_Window_Button.IsEnabled = false;
        }
        #endregion
    }
}
