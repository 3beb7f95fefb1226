/*
 * Modal dialog that shows a question and closes with DialogResult true from the confirm button or
 * false from the cancel button.
 */
#pragma warning disable CS1591

namespace Logiciel_ZENMETRO_IHM
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;

    public partial class Confirm_DialogBox : Window
    {
        public Confirm_DialogBox(string Question_String, bool Check_Response, string Confirm_Button_String = "OK", string Cancel_Button_String = "Cancel")
        {
            this.InitializeComponent();
            // When Check_Response is true, both buttons show with the given captions.
            if (Check_Response == true)
            {
                Confirmation_Button.Content = Confirm_Button_String;
                Cancel_Button.Content = Cancel_Button_String;
            }
            else
            {
                // In message-only mode the cancel button carries the confirm caption and is the
                // only visible button, so dismissing it always yields DialogResult false.
                Cancel_Button.Content = Confirm_Button_String;
                Confirmation_Button.Visibility = Visibility.Hidden;
            }
            Ask_Box.Text = Question_String;
            Confirmation_Button.Click += new RoutedEventHandler(Handler_Confirmation);
            Cancel_Button.Click += new RoutedEventHandler(Handler_Cancel);
        }

        private void Handler_Confirmation(object sender, RoutedEventArgs Args)
        {
            DialogResult = true;
            Close();
        }

        private void Handler_Cancel(object sender, RoutedEventArgs Args)
        {
            DialogResult = false;
            Close();
        }
    }
}
#pragma warning restore CS1591
