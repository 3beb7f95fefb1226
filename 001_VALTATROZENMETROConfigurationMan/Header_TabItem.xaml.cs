using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Logiciel_ZENMETRO_IHM
{
    /// <summary>
    /// Simple User Control we use to display the header of a TabItem. It displays the title of the Tab and a cross
    /// that permits to close the tabitem and the content.
    /// </summary>
    public partial class Header_TabItem : UserControl
    {
        #region Title

        private string _Title;
        public string Title
        {
            get
            {
                return this._Title;
            }
            set
            {
                // Title_Box exists only after InitializeComponent, so Title can be set only on a
                // constructed header.
                _Title = value;                
                this.Title_Box.Content = _Title;
            }
        }

        #endregion

        #region Contructor
        /// <summary>
        /// The tab whose close routine the cross calls.
        /// </summary>
        private TabItem TabItemParent;
        /// <summary>
        /// Parent Constructor of the header.
        /// </summary>
        /// <param name="Container">TabItem owning the header</param>
        public Header_TabItem(TabItem Container)
        {
            this.InitializeComponent();
            // A press of any mouse button on the cross closes the tab.
            this.Cross_Container.MouseDown += new MouseButtonEventHandler(Handler_Fermeture);
            this.TabItemParent = Container;
        }
        #endregion

        /// <summary>
        /// The exact runtime type is compared, so subclasses or other TabItem types make the cross
        /// do nothing. Configuration tabs are closed with false.
        /// </summary>
        private void Handler_Fermeture(object sender, MouseButtonEventArgs Args)
        {
            if (TabItemParent.GetType() == typeof(TabItem_Communication))
            {
                ((TabItem_Communication)TabItemParent).Close_Treatment();
            }
            else if (TabItemParent.GetType() == typeof(TabItem_Configuration))
            {
                ((TabItem_Configuration)TabItemParent).Close_Treatment(false);
            }
            else if (TabItemParent.GetType() == typeof(TabItem_QuickStart))
            {
                ((TabItem_QuickStart)TabItemParent).Close_Treatment();
            }
        }
    }
}
