/*
 * Modal busy indicator tied to a thread the caller has started. A helper thread ticks the progress
 * bar through the dispatcher every 50 ms until that thread ends, then closes the window with
 * DialogResult true. Closing by the user is blocked, and the optional abort button aborts both
 * threads and closes with DialogResult false.
 */
#pragma warning disable CS1591

namespace Logiciel_ZENMETRO_IHM
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Threading;

    public partial class Progress_Window : Window
    {
        private delegate void Handler_Progress_Bar();
        Handler_Progress_Bar _Handler;
        Thread _Running_Operation;
        Thread _Increment_Thread;
        public Progress_Window(string Operation_Label, Thread Running_Operation, bool Abort_Button_Visibility = false)
        {
            this.InitializeComponent();
            Set_Label(Operation_Label);
            if (Abort_Button_Visibility)
            {
                Abort_Button.Visibility = Visibility.Visible;
                Abort_Button.Click += new RoutedEventHandler(Handler_Abort_Treatment);
            }             
            Init_Progress_Window();
            _Running_Operation = Running_Operation;
        }

        void Init_Progress_Window()
        {
            _Handler = new Handler_Progress_Bar(Increment_Bar_Function);
            this.Closing += new System.ComponentModel.CancelEventHandler(Handler_Catch_Closing_Event);
            _Increment_Thread = new Thread(Thread_Treatment);
            _Increment_Thread.Start();
        }

        public void Set_Label(string Operation_Description)
        {
            Operation_Box.Content = Operation_Description;
        }

        void Thread_Treatment()
        {
            do
            {
                // The body runs at least once and IsAlive is checked after each tick, so an
                // unstarted or finished Running_Operation closes the window after about 50 ms.
                Thread.Sleep(50);
                this.Dispatcher.Invoke(_Handler);
            }
            while (_Running_Operation.IsAlive);
            this.Dispatcher.Invoke(new Handler_Progress_Bar(Close_Window));
        }

        void Increment_Bar_Function()
        {
            // Jumps from Maximum back to Minimum instead of incrementing, so the bar cycles for as
            // long as the operation runs.
            if (Avancement_Box.Value == Avancement_Box.Maximum)
            {
                Avancement_Box.Value = Avancement_Box.Minimum;
            }
            else
            {
                Avancement_Box.Value++;
            }
        }

        /// <summary>
        /// Cancels every close request while attached; Close_Window and Handler_Abort_Treatment
        /// detach it first so their own Close succeeds.
        /// </summary>
        void Handler_Catch_Closing_Event(object sender, System.ComponentModel.CancelEventArgs Args)
        {
            Args.Cancel = true;
        }

        void Handler_Abort_Treatment(object sender, RoutedEventArgs Args)
        {
            _Running_Operation.Abort();
            _Increment_Thread.Abort();
            this.Closing -= new System.ComponentModel.CancelEventHandler(Handler_Catch_Closing_Event);
            DialogResult = false;
            Close();
        }

        void Close_Window()
        {
            this.Closing -= new System.ComponentModel.CancelEventHandler(Handler_Catch_Closing_Event);
            DialogResult = true;
            Close();
        }
    }
}
#pragma warning restore CS1591
