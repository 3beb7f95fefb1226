/*
 * Shows an about dialog. The constructor writes the running assembly's version into a label and
 * hooks up the close button and two clickable areas. Each area opens a web page on a left-button
 * press and recolors its text.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Business_Layer_ZENMETRO;

namespace Logiciel_ZENMETRO_IHM
{
    public partial class About_Description_Window : Window
    {
        #region Constructor

        public About_Description_Window()
        {
            this.InitializeComponent();
            labelVersion.Content = "Version " + Assembly.GetExecutingAssembly().GetName().Version;

            Close_Button.Click += Handler_Close;
            Website_Control.MouseDown += Handler_Web_Connection;
            Support_Control.MouseDown += Handler_Support_Connection;
        }

        private void Handler_Close(object sender, RoutedEventArgs Args)
        {
            this.Close();
        }

        private void Handler_Web_Connection(object sender, MouseEventArgs Args)
        {
            // MouseDown fires for any button, so only a left press goes on to open the page.
            if (Args.LeftButton == MouseButtonState.Pressed)
            {
                WebSite_Box.Foreground = Brushes.Red;
                Process.Start("http://www.vendor.example");
                // The text is set to red and then back within the same handler, so it ends in
                // DarkViolet.
                WebSite_Box.Foreground = Brushes.DarkViolet;
            }
        }

        private void Handler_Support_Connection(object sender, MouseEventArgs Args)
        {
            if (Args.LeftButton == MouseButtonState.Pressed)
            {
                Support_Box.Foreground = Brushes.Red;
                Process.Start("https://support.vendor.example/en/support/tickets/new");
                Support_Box.Foreground = Brushes.DarkViolet;
            }
        }
        #endregion
    }
}
