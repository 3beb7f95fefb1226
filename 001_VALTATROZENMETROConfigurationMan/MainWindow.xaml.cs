/*
 * Hosts product tabs in Window_Container and routes menu commands to dialogs that create them. The
 * constructor shows a splash window for two seconds, then sets the option folders and the title.
 * The assistant dialogs add a quick-start or configuration tab, and the communication dialog
 * builds or refreshes the single communication tab from selected configuration tabs. Tab changes
 * re-enable menus according to the type of the last tab, and closing is cancelled once so every
 * tab can run its own close treatment before the window closes from a delayed worker thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;

using Business_Layer_ZENMETRO;
using Generic_Tools;
using System.IO;

namespace Logiciel_ZENMETRO_IHM
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            Opening_Window Opening_Window_Management = new Opening_Window();
            // Shows the splash non-modally, so the constructor keeps running and can close it
            // after the delay.
            Opening_Window_Management.Show();

            this.Menu_0_0.Click += this.Click_Menu_0_0;
            this.Menu_0_1.Click += this.Click_Menu_0_1;
            this.Menu_0_2.Click += this.Click_Menu_0_2;
            this.Menu_0_3.Click += this.Click_Menu_0_3;
            this.Menu_0_4.Click += this.Click_Menu_0_4;
            this.Menu_1.Click += this.Click_Menu_1;
            this.Menu_3_0.Click += this.Click_Menu_3_0;
            this.Menu_3_1.Click += this.Click_Menu_3_1;

            this.Closing += this.Closing_Management;
            this.Window_Container.SelectionChanged += this.Handler_Window_Container_Changed;
            // PushFrame runs a nested message loop that keeps the splash painted while blocking
            // the constructor. The timer fires once after two seconds, stops itself and sets
            // Continue to false, which ends the frame and resumes at the Close below.
            DispatcherFrame Opening_Frame = new DispatcherFrame();
            new DispatcherTimer(TimeSpan.FromSeconds(2), DispatcherPriority.Normal, (Sender, Args) => { ((DispatcherTimer)Sender).Stop(); Opening_Frame.Continue = false; }, this.Dispatcher);
            Dispatcher.PushFrame(Opening_Frame);
            Opening_Window_Management.Close();

            this.Init_Options();
            this.Title = "Jaltazo RF - Stand-Alone configuration manager V" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        }

//Menu_0 Click
        
        private void Click_Menu_0_0(object sender, RoutedEventArgs Args)
        {
            Assistant_QuickStart_Window Quick_Start_Window_Font = new Assistant_QuickStart_Window();
            Quick_Start_Window_Font.Owner = this;

            bool? Return_Close_Window = Quick_Start_Window_Font.ShowDialog();

            // Adds the tab only when the assistant returned true; false or null does nothing.
            if ((Return_Close_Window == true) && (Return_Close_Window != null))
            {
				Confirm_DialogBox Confirm_DialogBox_Font = new Confirm_DialogBox("Register has been reset and stored on the product.\nThe last configuration has been erased.", false, "OK", "Cancel");
				Confirm_DialogBox_Font.Owner = this;
				Confirm_DialogBox_Font.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                Confirm_DialogBox_Font.ShowDialog();

                // Appends the new tab and selects it as the last item.
                this.Window_Container.Items.Add(new TabItem_QuickStart(Quick_Start_Window_Font.Product_Management1, Quick_Start_Window_Font.Product_Management2));
                this.Window_Container.SelectedIndex = this.Window_Container.Items.Count - 1;
            }
        }

        private void Click_Menu_0_1(object sender, RoutedEventArgs Args)
        {
            Assistant_Advanced_Window Advanced_Window_Font = new Assistant_Advanced_Window();
            Advanced_Window_Font.Owner = this;

            bool? Return_Close_Window = Advanced_Window_Font.ShowDialog();

            if ((Return_Close_Window == true) && (Return_Close_Window != null))
            {
                // Passes the container to the configuration tab as well, unlike the quick-start
                // tab.
                this.Window_Container.Items.Add(new TabItem_Configuration(Advanced_Window_Font.Product_Management, this.Window_Container));
                this.Window_Container.SelectedIndex = this.Window_Container.Items.Count - 1;
            }
        }

        private void Click_Menu_0_2(object sender, RoutedEventArgs Args)
        {
            // Acts on the selected tab only.
            this.Select_Closing_Method(this.Window_Container.SelectedItem);
        }

        private void Click_Menu_0_3(object sender, RoutedEventArgs Args)
        {
            this.All_Closing_TabItem();
        }

        private void Click_Menu_0_4(object sender, RoutedEventArgs Args)
        {
            this.Close();
        }

//Menu_1 Click

        private void Click_Menu_1(object sender, RoutedEventArgs Args)
        {
            // Gives the dialog the container; its IndexProduct then holds positions in
            // Window_Container.Items.
            Communication_DialogBox Dialog_Communication_Font = new Communication_DialogBox(this.Window_Container);
            Dialog_Communication_Font.Owner = this;

            bool? Return_Close_Window = Dialog_Communication_Font.ShowDialog();

            if ((Return_Close_Window == true) && (Return_Close_Window != null))
            {
                bool Communication_Exist = false;
                TabItem_Communication TabItem_Communication_Font = new TabItem_Communication();

                List<Interface_Business_ZENMETRO> Product_Management_List = new List<Interface_Business_ZENMETRO>() { };

                foreach (int I in Dialog_Communication_Font.IndexProduct)
                {
                    // Casts each index to TabItem_Configuration, so every returned index must
                    // point to a configuration tab or the cast throws InvalidCastException.
                    Product_Management_List.Add(((TabItem_Configuration)this.Window_Container.Items[I])._Product_Management);
                }

                // Keeps only one communication tab: if one exists, it is rebuilt with the new
                // product list and selected instead of adding a second.
                foreach (object Tab_Item_Existing in this.Window_Container.Items)
                {
                    if (Tab_Item_Existing.GetType() == typeof(TabItem_Communication))
                    {
                        TabItem_Communication_Font = (TabItem_Communication)Tab_Item_Existing;
                        Communication_Exist = true;
                        break;
                    }
                }

                if (Communication_Exist == true)
                {
                    TabItem_Communication_Font.Create_Communication_Panels(Product_Management_List);
                    this.Window_Container.SelectedItem = TabItem_Communication_Font;
                }
                else
                {
                    this.Window_Container.Items.Add(new TabItem_Communication(Product_Management_List, this.Window_Container));
                    this.Window_Container.SelectedIndex = this.Window_Container.Items.Count - 1;
                }
            }
        }

//Menu_3 Click

        private void Click_Menu_3_0(object sender, RoutedEventArgs Args)
        {
            About_Description_Window About_Window_Font = new About_Description_Window();
            About_Window_Font.Owner = this;

            About_Window_Font.ShowDialog();
        }

        private void Click_Menu_3_1(object sender, RoutedEventArgs Args)
        {
            // Opens the radio link form only when a configuration tab is selected and its product
            // supports register "S230"; otherwise the click does nothing. The conditions
            // short-circuit left to right, so the cast runs only after the null and type checks
            // pass.
            if (this.Window_Container.SelectedItem != null && this.Window_Container.SelectedItem.GetType() == typeof(TabItem_Configuration) && ((TabItem_Configuration)this.Window_Container.SelectedItem)._Product_Management.Is_Register_Supported("S230"))
            {
                new Binding_RadioLinkTest_Form.RadioLinkForm(((TabItem_Configuration)this.Window_Container.SelectedItem)._Product_Management).ShowDialog();
            }
        }

//General Function

        private void Closing_Management(object sender, System.ComponentModel.CancelEventArgs Args)
        {
            // Cancels the first close so the tabs can be shut down. The handler then removes
            // itself, so the delayed Close from Closing_Thread is not cancelled again and the
            // window closes.
            Args.Cancel = true;

            this.All_Closing_TabItem();
            this.Closing -= this.Closing_Management;

            Thread Thread_Closing = new Thread(this.Closing_Thread);
            Thread_Closing.Start();
        }

        private void Closing_Thread()
        {
            // Runs off the UI thread, waits 500 ms, then calls Close synchronously through the
            // dispatcher, because the window belongs to the UI thread.
            Thread.Sleep(500);
            this.Dispatcher.Invoke(new Closing_Handler(this.Closing_Handler_Function));
        }

        private delegate void Closing_Handler();
        private void Closing_Handler_Function()
        {
            this.Close();
        }

        private void All_Closing_TabItem()
        {
            // Closes the communication tab first; the loop stops at the first one, so enumeration
            // does not continue after Close_Treatment has run.
            foreach (TabItem Tab_Item in this.Window_Container.Items)
            {
                if (Tab_Item.GetType() == typeof(TabItem_Communication))
                {
                    ((TabItem_Communication)Tab_Item).Close_Treatment();
                    break;
                }
            }

            // Closes the selected tab until none remain. This ends only if each Close_Treatment
            // removes its tab and the container keeps some tab selected while any remain.
            while (this.Window_Container.Items.Count != 0)
            {
                this.Select_Closing_Method(this.Window_Container.SelectedItem);
            }
        }

        private void Handler_Window_Container_Changed(object sender, SelectionChangedEventArgs Args)
        {
            // Sets the menus by the type of the last tab, not the selected one. With no tabs, both
            // assistants are available, closing and communication are disabled, and the two stack
            // panels show.
            if (this.Window_Container.Items.Count == 0)
            {
                this.Menu_0_0.IsEnabled = true;
                this.Menu_0_1.IsEnabled = true;
                this.Menu_0_2.IsEnabled = false;
                this.Menu_0_3.IsEnabled = false;
                this.Menu_1.IsEnabled = false;

                this.stackPanel1.Visibility = Visibility.Visible;
                this.stackPanel2.Visibility = Visibility.Visible;
            }
            else
            {
                // When the last tab is a configuration, quick start is blocked, while more
                // advanced configurations and the communication dialog are allowed.
                if (this.Window_Container.Items[this.Window_Container.Items.Count - 1].GetType() == typeof(TabItem_Configuration))
                {
                    this.Menu_0_0.IsEnabled = false;
                    this.Menu_0_1.IsEnabled = true;
                    this.Menu_0_2.IsEnabled = true;
                    this.Menu_0_3.IsEnabled = true;
                    this.Menu_1.IsEnabled = true;

                    this.stackPanel1.Visibility = Visibility.Collapsed;
                    this.stackPanel2.Visibility = Visibility.Collapsed;
                }
                else if (this.Window_Container.Items[this.Window_Container.Items.Count - 1].GetType() == typeof(TabItem_QuickStart))
                {
                    // After a quick-start tab, both assistants and the communication dialog are
                    // disabled and only closing remains. When the last tab is a communication tab,
                    // neither branch runs and the menus keep their previous state.
                    this.Menu_0_0.IsEnabled = false;
                    this.Menu_0_1.IsEnabled = false;
                    this.Menu_0_2.IsEnabled = true;
                    this.Menu_0_3.IsEnabled = true;
                    this.Menu_1.IsEnabled = false;

                    this.stackPanel1.Visibility = Visibility.Collapsed;
                    this.stackPanel2.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void Select_Closing_Method(object Selected_TabItem)
        {
            // Matches exact types with GetType, so a subclass of these tab types is not closed,
            // and a null argument throws NullReferenceException here. Configuration tabs receive
            // false as their Close_Treatment argument.
            if (Selected_TabItem.GetType() == typeof(TabItem_Configuration))
            {
                ((TabItem_Configuration)Selected_TabItem).Close_Treatment(false);
            }
            else if (Selected_TabItem.GetType() == typeof(TabItem_Communication))
            {
                ((TabItem_Communication)Selected_TabItem).Close_Treatment();
            }
            else if (Selected_TabItem.GetType() == typeof(TabItem_QuickStart))
            {
                ((TabItem_QuickStart)Selected_TabItem).Close_Treatment();
            }
        }

//Private Methode

        private void Init_Options()
        {	
            // Gives the three folders under the application base directory a trailing backslash.
            // The data-file folder is the user's roaming application-data path as returned,
            // without one.
            Options_Class Options_Management = new Options_Class();

            // Init Configuration folder
            Options_Management.Set_Configuration_Folder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration\\"));

            // Init DataFile folder
			Options_Management.Set_Data_File_Folder(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData));
			
            // Init Picture Library folder
            Options_Management.Set_Picture_Library_Folder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Bibliothèque Images\\"));

            // Init Product Description folder
            Options_Management.Set_Product_Description_Folder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Descriptions Produit\\"));
        }
    }
}
