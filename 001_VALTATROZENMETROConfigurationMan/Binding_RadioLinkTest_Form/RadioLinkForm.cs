using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Business_Layer_ZENMETRO;
using Microsoft.Win32;
using System.Globalization;


namespace Binding_RadioLinkTest_Form
{
    public partial class RadioLinkForm : Form
    {
        #region structure_definitions

        public enum DialogBox_FSM
        {
            FSM_IDLE,
            FSM_RUNNING,
            FSM_CLOSING
        }

        public enum DialogBox_RadioLinkTest_Cycle
        {
            CYCLE_TIMER_START,
            CYCLE_TIMER_STOP
        }

        public struct RLT_Statistic
        {
            public string MagicWord;
            public uint txCounter;
            public uint rxCounter;
            public uint rxOKCnt;
            public uint pRR;
            public string userData;
            public string CurrentTxString;
        };

        public struct RLT_management
        {
            //! Current status of radio link test
            public DialogBox_FSM status;
            //! Current status of form
            public bool isFormClosing;
            //! Flag used by frame reception (read) thread
            public bool isReadOnBuf1;
            //! buffer1 for received data (using ping-pong)
            public string rXBuf1;
            //! buffer2
            public string rXBuf2;
            //! status of counter used for information during the link test
            public RLT_Statistic statistic;

            public int IWrite;
            public bool isLocal_Rssi;
        };

        private delegate void Treatment_Data_On_Communication(string Data);
        private delegate void Treatment_Data_On_CommunicationDisplay(string RXFrame, string ExpectedFrame);
        #endregion

        #region variables_definitions
        private BindingSource bsR = new BindingSource();

               
        //! structure for management of radio link test progress */
        private RLT_management fsm;
        //! ZENMETRO business layer
        private Interface_Business_ZENMETRO _Product_Management;
        //! Thread to invoke read funtion with execption + process event
        public Thread Thread_Refresh_RLT_Panel;
        //! Delegate to use for read callback
        private Treatment_Data_On_Communication Delegate_Read_Data;
        //! Delegate to initiate write treatment for timer
        private Treatment_Data_On_Communication Delegate_Write_Data;
        //! Delegate for computation and display
        private Treatment_Data_On_CommunicationDisplay Delegate_Display_Data;        
        //! Lock of the reception buffers, filled by the read handler and swapped by the timer
        private object Buffer_Lock = new object();
        
        //! Timer to get free running operation. Note: not use Thread_Refresh_RLT because when thread is not in the right state memory leak
        private System.Threading.Timer Timer_Refreshment;
        //! timer period (in milliseconds) to resend a new data frame 
        private uint Timer_Tout = 2000;
        #endregion

        #region Binding_Form_Initialisation
        /*-------------------------------------------------------------*/

        public RadioLinkForm(Interface_Business_ZENMETRO Product_Management)
        {
            // IWrite starts at 1 as the number of the first frame to analyse and as the pRR
            // divisor.
            fsm.IWrite = 1;
            fsm.isFormClosing = false;
            InitializeComponent();

            _Product_Management = Product_Management;
            textPayload.Text = "PAYLOAD";

            // Init states machine used by radio link test
            fsm.status = DialogBox_FSM.FSM_IDLE;

            /* clear and initialize counter associated with transmit/receive frame */
            fsm.statistic.MagicWord = "12345678";
            fsm.statistic.txCounter = 0;
            fsm.statistic.rxCounter = 0;
            fsm.statistic.rxOKCnt = 0;
            fsm.statistic.pRR = 0;
            fsm.statistic.userData = textPayload.Text;
            fsm.isLocal_Rssi = true;

            string Error_Message = "";
            
            if (_Product_Management.Is_Register_Supported ("S257"))
            {
                string Str = _Product_Management.Read_Register_Value("S258");
                // S258 must parse as a decimal integer, or the constructor throws. It is shown as
                // 8 hex digits, so 305419896 gives "12345678".
                fsm.statistic.MagicWord = (long.Parse(Str,NumberStyles.Integer)).ToString ("X8");
            }
            // Any value other than "1" means frames carry no local RSSI, and the analysis then
            // reads one RSSI character instead of two.
            if (_Product_Management.Read_Register_Value("S230") != "1")
            {
                Error_Message += "Warning, RSSI mode must be set to RSSI frame in configuration tab\n\tif not the local RSSI will not be diplayed (n/a)";
                fsm.isLocal_Rssi = false;
            }
            if (Error_Message != "")
            {
                MessageBox.Show (Error_Message);
            }

            Init_Delegate();
            
        }

        //! to initialize delegate--------------------------------------
        private void Init_Delegate()
        {
            /* following delegate is used to read from serial port. This to manage exception when Communication_Manager is close */
            Delegate_Read_Data = new Treatment_Data_On_Communication(Handler_Delegate_Read_Data);
            /* other delegate comes from other thread */
            Delegate_Write_Data = new Treatment_Data_On_Communication(Handler_Delegate_Write_Data);
            Delegate_Display_Data = new Treatment_Data_On_CommunicationDisplay(Handler_Delegate_AnalysisAndDisplay);

            /* create thread to read service */
            Thread_Refresh_RLT_Panel = new Thread(CallBack_Read_Data);

            Thread_Refresh_RLT_Panel.Name = "RLT_Refresh_Thread";
        }

        //! set the grid column headers
        public void AdditionalInit_OnLoad()
        {
            List<string> Headers = new List<string>();
            Headers.Add("");
            Headers.Add("Time Stamp");
            Headers.Add("  Local RSSI");
            Headers.Add("  Remote RSSI");
            Headers.Add("  Status");
            Headers.Add("  PER");
            Headers.Add("Rx frame");

            int Count = grid.ColumnCount;
            // Only as many headers as the grid has columns are set, and the first column gets an
            // empty header.
            if (Headers.Count < Count)
                Count = Headers.Count;

            for (int i = 0; i < Count; i++)
                grid.Columns[i].HeaderText = Headers[i];
        }
        #endregion

        #region View_Events_Handler
        /*-----------------------------------------------------------------*/

        private void RadioLinkForm_Load(object sender, EventArgs e)
        {
            // A placeholder row lets the grid generate its columns before any result exists; the
            // first result replaces it.
            bsR.Add(new rfl_result());
            grid.DataSource = bsR;
            grid.AutoGenerateColumns = true;
            grid.AllowUserToResizeRows = false;

            bpFlat_Enable(bpStart);
            bpFlat_Disable(bpStop);
            bpFlat_Disable(bpExport);

            ((BindingList<rfl_result>)bsR.List).AllowNew = true;
            ((BindingList<rfl_result>)bsR.List).AllowRemove = true;

            AdditionalInit_OnLoad();
        }

        /// <summary>
        /// The read thread starts only once the form is shown, since its BeginInvoke calls need the
        /// window handle.
        /// </summary>
        private void RadioLinkForm_Shown(object sender, EventArgs e)
        {
            /* start read thread */
            Thread_Refresh_RLT_Panel.Start();
        }

        private void RadioLinkForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // mark fsm great about closing...
            fsm.isFormClosing = true;
            // release timer and read thread resource
            try
            {
                // isFormClosing is set before teardown so that a timer call failing meanwhile
                // shows no message box. The read thread loops forever and ends only here.
                if (Timer_Refreshment != null)
                    Timer_Refreshment.Dispose();
                if (Thread_Refresh_RLT_Panel.IsAlive)
                {
                    Thread_Refresh_RLT_Panel.Abort();
                    Thread_Refresh_RLT_Panel.Join();
                }
            }
            catch { }
            Thread_Refresh_RLT_Panel = null;

        }

        
        //! #### start button event -----*/
        private void bpStart_Click(object sender, EventArgs e)
        {
            txtStatus.Text = "Running";
            // compute test frame used to evaluate
            if (textPayload.Text.Length > 0)
                fsm.statistic.userData = textPayload.Text;
            
            /* disable start button ... */
            bpFlat_Disable(bpStart);
            bpFlat_Disable(bpExport);

            /* reset flag and data reception */
            fsm.isReadOnBuf1 = true;
            // The buffers are emptied before the timer starts so that data left from an earlier
            // run are not compared with the new frames. An empty payload box keeps the previous
            // userData.
            fsm.rXBuf1 = fsm.rXBuf2 = "";
            
            /* start link test */
            Cycle_StartStop(DialogBox_RadioLinkTest_Cycle.CYCLE_TIMER_START);
            
            bpFlat_Enable(bpStop);
        }

        //! ##### stop link test procedure
        private void bpStop_Click(object sender, EventArgs e)
        {
            txtStatus.Text = "Stopping";
            bpFlat_Disable(bpStop);
            
            // This repaints so "Stopping" and the disabled button show before Cycle_StartStop
            // blocks.
            this.Refresh();

            Cycle_StartStop(DialogBox_RadioLinkTest_Cycle.CYCLE_TIMER_STOP);

            txtStatus.Text = "Stopped";
            
            bpFlat_Enable(bpStart);
            bpFlat_Enable(bpExport);
        }

        //! export grid content in a csv file
        private void bpExport_Click(object sender, EventArgs e)
        {
            string Separator = ";";
            // Separators inside cell text become commas so that a cell never splits into two
            // columns.
            string Replacement = ",";
            string Content = string.Empty;

            foreach (DataGridViewColumn Column in grid.Columns)
                Content += Column.HeaderText + Separator;
            Content += "\r\n";

            foreach (DataGridViewRow Row in grid.Rows)
            {
                foreach (DataGridViewCell Cell in Row.Cells)
                {
                    if (Cell.Value != null)
                        Content += Cell.Value.ToString().Replace(Separator, Replacement) + Separator;
                    else
                        Content += Separator;
                }
                Content += "\r\n";
            }

            Microsoft.Win32.SaveFileDialog Dialog = new Microsoft.Win32.SaveFileDialog();
            Dialog.Title = "csv File";
            Dialog.DefaultExt = ".csv";
            Dialog.Filter = "Text file|*.csv;*.txt";
            Dialog.InitialDirectory = Options_Class.Data_File_Folder;

            // Data_File_Folder holds the last exported file path. Its file name is proposed again
            // only when it has an extension.
            string File_Name = System.IO.Path.GetFileName(Options_Class.Data_File_Folder);
            if (System.IO.Path.GetExtension(File_Name) != "")
                Dialog.FileName = File_Name;

            // This SaveFileDialog returns bool?, so only an explicit true goes on to write.
            if (Dialog.ShowDialog() == true)
            {
                Options_Class.Data_File_Folder = Dialog.FileName;
                string Path_Name = Dialog.FileName;
                try
                {
                    System.IO.File.WriteAllText(Path_Name, Content);
                    MessageBox.Show("Export done " + Path_Name);
                }
                catch (Exception)
                {
                    MessageBox.Show("Unable to access " + Path_Name);
                }
            }
            grid.Focus();
        }

        private void bpFlat_Disable(Button bp)
        {
            bp.Enabled = false;
            bp.BackColor = SystemColors.ControlLightLight;
            bp.ForeColor = SystemColors.ButtonShadow;
            this.grid.Focus();
        }

        private void bpFlat_Enable(Button bp)
        {
            bp.Enabled = true;
            bp.BackColor = SystemColors.ControlLight;
            bp.ForeColor = SystemColors.ControlText;
            this.grid.Focus();
        }
        #endregion

        #region Thread_management
        
        #endregion
        /////////////////////////////////////////////////////
        // Communication Manager
        /////////////////////////////////////////////////////
        #region Communication_Manager

        //! called on communication Manager  -------------------- 
        private void Handler_Delegate_Write_Data(string Text_To_Write)
        {
            _Product_Management.Send_Data(Text_To_Write);
        }
        //! when delegate is called, you do action ---------------------
        #region Read_Communication
        private void Handler_Delegate_Read_Data(string Read_Text)
        {
            /* computed data are ready, save them in */
            if (Read_Text.Length != 0)
            {
                /* test the current reading buffer */
                lock (Buffer_Lock)
                {
                    // This runs on the UI thread but still locks, because the timer thread swaps
                    // the buffers. Empty reads are skipped above.
                    if (fsm.isReadOnBuf1 == true)
                    {
                        fsm.rXBuf2 += Read_Text;
                    }
                    else
                    {
                        fsm.rXBuf1 += Read_Text;
                    }
                }
            }
        }

        //! call back for processing receiving data
        private void CallBack_Read_Data()
        {
            while (true)
            {
                /* wait a little */
                Thread.Sleep(20);
                /* read data on serial port unless they are not available */
                /* Call a delegate*/
                this.BeginInvoke(Delegate_Read_Data, _Product_Management.Receive_Data());
            }

        }
        #endregion
        #endregion

        /////////////////////////////////////////////////////
        // Treatment of frame
        /////////////////////////////////////////////////////
        #region Treatment_Of_Frame

        private void Handler_Delegate_AnalysisAndDisplay(string RXFrame, string ExpectedFrame)
        {
            // This keeps the pRR divisor at 1 or more.
            if (fsm.IWrite == 0)
                fsm.IWrite = 1;
            
            /* analysis of RX frame to process the current status */
            rfl_result L;
            string R1_rssi,R2_rssi,Res,Rx;
            
            //if OK
            if (RXFrame.Length <= 2)
            {
                // A frame of two characters or fewer carries no payload and counts as a timeout,
                // but it still enters the pRR divisor.
                fsm.statistic.pRR = ((fsm.statistic.rxOKCnt * 100) / Convert.ToUInt32(fsm.IWrite));
                L = new rfl_result("TimeOut", fsm.statistic.pRR);
            }
            else
            {
                Res = "ERR";
                
                // With local RSSI the frame starts with two raw RSSI characters, local then
                // remote; otherwise it starts with the remote one only. The payload follows.
                if (fsm.isLocal_Rssi == true)
                {
                    Rx = RXFrame.Substring(2);	/* payload RX frame from RLT_demo */
                    R1_rssi = Build_RSSIString(RXFrame[0]);
                    R2_rssi = Build_RSSIString(RXFrame[1]);
                }
                else
                {
                    Rx = RXFrame.Substring(1);	/* payload RX frame from RLT_rfrssi */
                    R1_rssi = "n/a";
                    R2_rssi = Build_RSSIString(RXFrame[0]);

                }
                
                fsm.statistic.rxCounter++;
                
                if (Rx == ExpectedFrame)
                {
                    Res = "OK";
                    fsm.statistic.rxOKCnt++;
                }
                else
                {
                    // A mismatched payload also marks the remote RSSI as unknown.
                    R2_rssi="?"; 
                }

                // pRR is the integer percentage of OK frames over frames analysed, with IWrite
                // counting the current one. For example, 3 OK out of 4 gives 300 / 4 = 75. The
                // product rxOKCnt * 100 is a uint and wraps past about 42.9 million OK frames.
                fsm.statistic.pRR = ((fsm.statistic.rxOKCnt * 100) / Convert.ToUInt32(fsm.IWrite));
                L = new rfl_result(R1_rssi, R2_rssi, Res, fsm.statistic.pRR, Rx);
            }

            rfl_result current = (rfl_result)bsR.Current;


            // The row added at load is a placeholder. While it is still the only row and has ID 0,
            // the first result is inserted after it and the placeholder, which is the current row,
            // is removed.
            if ((bsR.Count == 1) && (current.ID == 0))
            {
                bsR.Insert(1, L);
                bsR.RemoveCurrent();
            }
            else
                bsR.Add(L);

            bsR.MoveLast();

            textTXRX.Text = fsm.IWrite.ToString("d3") + " / ";
            textTXRX.Text += fsm.statistic.rxCounter.ToString("d3") + " / ";
            // This is computed before IWrite++, so it counts the current frame: 4 frames with 3 OK
            // give 1.
            int RX_ERR = fsm.IWrite - (int)(fsm.statistic.rxOKCnt);
            textTXRX.Text += RX_ERR.ToString();

            // IWrite is the number of the next frame to analyse.
            fsm.IWrite++;
        }

        //!  start or stop cycle
        private bool Cycle_StartStop(DialogBox_RadioLinkTest_Cycle Operation)
        {
            Int32 Time_To_Stop;
            switch (Operation)
            {
                //--------------------------------------------
                case DialogBox_RadioLinkTest_Cycle.CYCLE_TIMER_START:
                    if (fsm.status == DialogBox_FSM.FSM_IDLE)
                    {
                        // The first frame is sent at once, and the timer first fires after
                        // Timer_Tout. Start does nothing unless the state is IDLE, so a second
                        // timer is never created over a running one.
                        this.Invoke(Delegate_Write_Data, Build_TXFrame());
                        /* configure timer to refresh display first 20ms after 2s*/
                        Timer_Refreshment = new System.Threading.Timer(new TimerCallback(Timer_Handler), null, Timer_Tout, 20);
                        
                        fsm.status = DialogBox_FSM.FSM_RUNNING;
                        return true;
                    }
                    else
                        return false;

                //--------------------------------------------
                case DialogBox_RadioLinkTest_Cycle.CYCLE_TIMER_STOP:
                    switch (fsm.status)
                    {
                        case DialogBox_FSM.FSM_IDLE:
                            return true;
                        default:
                            // The timer callback calls Invoke on the UI thread, so this wait pumps
                            // messages with DoEvents; sleeping alone would block those calls. The
                            // timer sees CLOSING, disposes itself and sets IDLE. The wait gives up
                            // after Timer_Tout * 1.5, which is 3000 ms for the default 2000, in 10
                            // ms steps.
                            fsm.status = DialogBox_FSM.FSM_CLOSING;
                            /* wait for timer exit, handling its calls meanwhile */
                            for (Time_To_Stop = (Int32)(Timer_Tout * 1.5); fsm.status != DialogBox_FSM.FSM_IDLE && Time_To_Stop >= 0; Time_To_Stop -= 10)
                            {
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }
                            return true;
                    }
                    //--------------------------------------------
                default:
                    return false;
            }

        }

        private delegate void Timer_Treatment_Delegate();

        //! Timer to reset current timer and to refresh display ------*/
        void Timer_Handler(object StateInfo)
        {

            /* reset current timer */
            try
            {
                // Each call first stops the timer so its 20 ms period never fires again while this
                // call runs. The next call is scheduled only by re-arming after the frame is
                // handled, so there is one analysis per Timer_Tout plus handling time.
                Timer_Refreshment.Change(System.Threading.Timeout.Infinite, 0);
            }
            catch { }

            /* is the communication active */
            switch (fsm.status)
            {
                case DialogBox_FSM.FSM_RUNNING:
                    string RxData;
                    // The reader appends to the buffer the flag does not name. Flipping the flag
                    // under the lock hands the filled buffer to this thread and empties the other
                    // for the reader. If the flag was true before the flip, rXBuf2 was filling, so
                    // RxData takes rXBuf2 and rXBuf1 is cleared for new data.
                    lock (Buffer_Lock)
                    {
                        /* grabage rXBuf1 and using new data buffer */
                        /* evaluate which buffer can be reset */
                        fsm.isReadOnBuf1 ^= true;

                        /* get available data */
                        if (fsm.isReadOnBuf1 == true)
                        {
                            RxData = fsm.rXBuf1;
                            /* update the reference of reading buffer */
                            fsm.rXBuf2 = "";
                        }
                        else
                        {
                            RxData = fsm.rXBuf2;
                            /* update the reference of reading buffer */
                            fsm.rXBuf1 = "";
                        }
                    }
                    // Order matters here. The received data are compared with CurrentTxString
                    // before Build_TXFrame replaces it for the next frame. Any exception from the
                    // invoked handlers, such as a closed port, ends the test in the catch below.
                    try
                    {
                        /* call of this allow to have exception if Communication_Port change state such as close */
                        this.Invoke(Delegate_Display_Data, RxData, fsm.statistic.CurrentTxString);

                        /* Send data while the test runs */
                        if (fsm.status == DialogBox_FSM.FSM_RUNNING)
                            this.Invoke(Delegate_Write_Data, Build_TXFrame());
                        // Start Timer for next schedule
                        Timer_Refreshment.Change((int)Timer_Tout, 20);
                    }
                    catch (Exception Error)
                    {
                        /* the test stops: Stop then Start runs it again */
                        Timer_Refreshment.Dispose();
                        fsm.status = DialogBox_FSM.FSM_IDLE;
                        if (fsm.isFormClosing == false)
                            MessageBox.Show("Radio link test stopped: " + Error.Message);
                    }
                    break;
                case DialogBox_FSM.FSM_IDLE:
                case DialogBox_FSM.FSM_CLOSING:
                default:
                    Timer_Refreshment.Dispose();
                    fsm.status = DialogBox_FSM.FSM_IDLE;
                    break;
            }
        }

        #region Format_Data_And_Display
        private string Build_TXFrame()
        {
            // The counter rises on every frame built, so each frame differs. MagicWord "12345678",
            // count 7 and payload "PAYLOAD" give "12345678_7_PAYLOAD". CurrentTxString keeps it as
            // the frame the next reception must match.
            fsm.statistic.txCounter++;
            string Res = fsm.statistic.MagicWord;
            Res += "_" + fsm.statistic.txCounter.ToString() + "_";
            Res += fsm.statistic.userData;
            fsm.statistic.CurrentTxString = Res;
            return Res;
        }
        private string Build_RSSIString(char RssiValue)
        {
            /* convert RSSI in string */
            string Rssi;
            Int64 Rssi_Value;

            // The character code is the RSSI magnitude: a character with code 85 gives "-85 dBm".
            Rssi_Value = Convert.ToInt64(RssiValue);

            Rssi = "-";
            Rssi += Rssi_Value.ToString();
            Rssi += " dBm";

            return Rssi;
        }
        #endregion
        #endregion
    }
}
