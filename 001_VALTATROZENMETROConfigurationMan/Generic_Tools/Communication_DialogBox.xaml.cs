/*
 * Lets the user pick configured products to open communication panels for. Only tabs of exact type
 * TabItem_Configuration are listed, and each list entry keeps its tab index. OK is enabled for one
 * to four selections. On OK the chosen tab indexes are stored in IndexProduct for the caller.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Logiciel_ZENMETRO_IHM;

namespace Generic_Tools
{
    /// <summary>
    /// Selects the configured products that open a communication panel
    /// </summary>
    public partial class Communication_DialogBox : Window
    {
        #region Variables
        /// <summary>
        /// Indexes of the selected configuration tabs in the TabControl
        /// </summary>
        public List<int> IndexProduct { get; private set; }
        #endregion

        #region Constructor
        public Communication_DialogBox(TabControl Window_Container)
        {
            InitializeComponent();
            IndexProduct = new List<int>();

            // The loop walks every tab, so Index is the tab's position in the TabControl and not
            // its position in this list.
            for (int Index = 0; Index < Window_Container.Items.Count; Index++)
            {
                // An exact type comparison, so other tabs and subclasses of TabItem_Configuration
                // are left out.
                if (Window_Container.Items[Index].GetType() == typeof(TabItem_Configuration))
                {
                    // Tag holds the tab index; the list text is the tab's WindowName.
                    Product_List_Box.Items.Add(new ListBoxItem() { Content = ((TabItem_Configuration)Window_Container.Items[Index]).WindowName, Tag = Index });
                }
            }

            Product_List_Box.SelectionChanged += Handler_Selection_Changed;
            OK_Button.Click += Handler_OK;
            Cancel_Button.Click += Handler_Cancel;
        }
        #endregion

        #region Event handler
        private void Handler_Selection_Changed(object sender, SelectionChangedEventArgs Args)
        {
            // For example, five selected items disable OK, and so does none.
            OK_Button.IsEnabled = Product_List_Box.SelectedItems.Count >= 1 && Product_List_Box.SelectedItems.Count <= 4;
        }

        private void Handler_OK(object sender, RoutedEventArgs Args)
        {
            // Indexes are added in SelectedItems order, which can differ from tab order.
            foreach (ListBoxItem Item in Product_List_Box.SelectedItems)
            {
                IndexProduct.Add((int)Item.Tag);
            }
            DialogResult = true;
        }

        private void Handler_Cancel(object sender, RoutedEventArgs Args)
        {
            DialogResult = false;
        }
        #endregion
    }
}
