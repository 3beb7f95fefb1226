/*
 * Hosts one communication panel per product in a closable tab, laid out in a grid sized by the
 * product count. Rebuilding the panels and closing the tab both run Clear_Properly first.
 * Clear_Properly aborts each existing panel's refresh thread and disposes its product object,
 * unless a configuration tab in the parent tab control still uses that object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Business_Layer_ZENMETRO;

namespace Logiciel_ZENMETRO_IHM
{
    /// <summary>
    /// Interaction logic for TabItem_Communication.xaml
    /// </summary>
    public partial class TabItem_Communication : TabItem
    {
        /// <summary>
        /// The parameterless constructor leaves this null, but Clear_Properly reads it whenever any
        /// panels exist.
        /// </summary>
        private TabControl _Parent_TabItem;
        public TabItem_Communication()
        {
            InitializeComponent();
        }

        public TabItem_Communication(List<Interface_Business_ZENMETRO> myProduct_List, TabControl Parent_TabItem)
        {
            InitializeComponent();

            Header_TabItem Header = new Header_TabItem(this);
            Header.Title = "Communication";
            this.Header = Header;
            _Parent_TabItem = Parent_TabItem;

            Create_Communication_Panels(myProduct_List);
        }

        public void Close_Treatment()
        {
            // Panels are released before the tab is removed. The cast assumes the tab sits
            // directly in a TabControl.
            Clear_Properly();
            ((TabControl)this.Parent).Items.Remove(this);
        }

        public void Create_Communication_Panels(List<Interface_Business_ZENMETRO> myProduct_List)
        {
            // Cleanup has to see the old panels, so it runs before Children is cleared.
            Clear_Properly();
            Communication_Container.Children.Clear();
            // The grid shape depends on the count: 1 gives 1x1, 2 gives 1x2, and 3 or 4 give 2x2.
            // Any other count keeps the previous Rows and Columns.
            switch (myProduct_List.Count)
            {
                case 1:
                    Communication_Container.Rows = 1;
                    Communication_Container.Columns = 1;
                    break;
                case 2:
                    Communication_Container.Rows = 1;
                    Communication_Container.Columns = 2;
                    break;
                case 3:
                case 4:
                    Communication_Container.Rows = 2;
                    Communication_Container.Columns = 2;
                    break;
            }
            foreach (Interface_Business_ZENMETRO myZENMETRO in myProduct_List)
            {
                Communication_Container.Children.Add(new Content_Communication(myZENMETRO)
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                    Margin = new Thickness(5, 5, 5, 5)
                });
            }
        }

        private void Clear_Properly()
        {
            bool Contains = false;
            // Only Content_Communication children are handled. Any other child is skipped.
            foreach (object myLoop in Communication_Container.Children)
            {
                Contains = false;
                if (myLoop.GetType() == typeof(Content_Communication))
                {
                    foreach (object myAPP in _Parent_TabItem.Items)
                    {
                        // A configuration tab whose product equals this panel's product still
                        // needs that object, so the object is kept alive and not disposed.
                        if ((myAPP.GetType() == typeof(TabItem_Configuration)) && (((TabItem_Configuration)myAPP)._Product_Management.Equals(((Content_Communication)myLoop).Product_Management)))
                        {
                            Contains = true;
                            break;
                        }
                    }
                    ((Content_Communication)myLoop).Thread_Refresh_Communication_Panel.Abort();
                    // The thread has already been aborted at this point. Disposal happens only
                    // when no configuration tab shares the product.
                    if (Contains == false)
                    {
                        ((Content_Communication)myLoop).Product_Management.Dispose(false);
                    }
                }
            }
        }
    }
}
