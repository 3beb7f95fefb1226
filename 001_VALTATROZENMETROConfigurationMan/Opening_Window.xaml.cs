using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Business_Layer_ZENMETRO;

namespace Logiciel_ZENMETRO_IHM
{
    public partial class Opening_Window : Window
    {
        #region Constructor

        public Opening_Window()
        {
            this.InitializeComponent();
            labelVersion.Content = "Release Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        }
        #endregion
    }
}
