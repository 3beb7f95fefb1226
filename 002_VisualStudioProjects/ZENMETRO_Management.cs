using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;
using System.IO.Ports;

namespace Business_Layer_ZENMETRO
{
    public class ZENMETRO_Management
    {
        private Interface_Port_Série.Interface_Port_Série _Interface_Communication;
        private Boolean Command_Mode_On;
        private List<Operation_Description> Waiting_Operation;
        private Mutex Waiting_Operation_Mutex;
        private volatile Boolean Timeout_Reach;
        private Timer Instruction_Timer;

        private List<String> _Message_To_IHM;
        private String _Message_Target;
        private String Data_Read_To_IHM;
        private Mutex Waiting_Data_Mutex;
        private Thread Running_Thread;

        [XmlIgnore]
        public Status_Product_enum Product_Status { get; set; }
        [XmlIgnore]
        public List<String> Message_To_IHM
        {
            // Reading this property drains the buffer and clears _Message_Target. A second read
            // returns an empty list, and Get_Service_Current_Value then returns false. The lock is
            // shared with the producers in Management_Treatment_After_Confirmation and
            // Place_Service_Current_Value.
            get
            {
                lock (_Message_To_IHM)
                {
                    List<String> temporary = new List<string>();
                    temporary.AddRange(_Message_To_IHM);
                    _Message_To_IHM.Clear();
                    _Message_Target = "";
                    return temporary;
                }
            }
            // Assigned values are ignored.
            set { }
        }

        [XmlIgnore]
        public Boolean Data_Ready { get; private set; }
        [XmlIgnore]
        public Boolean Register_Not_Save { get; private set; }

        //##########Production DATA#################

        [XmlElement("nb_registres")]
        public int Registers_Count;

        [XmlElement("adresse_internet")]
        public String Internet_Link_Product { get; set; }

        [XmlAttribute("name")]
        public String Product_Name { get; set; }

        [XmlElement("version_firmware")]
        public String Firmware_Version { get; set; }

        [XmlElement("image_produit")]
        public String Product_Picture_Emplacement { get; set; }

        [XmlElement("product_category")]
        public String Product_Category { get; set; }

        // ALL have the same order that the Service dictionnary list

        [XmlArray("Liste_groupes"), XmlArrayItem("nom_groupe")]
        public List<String> Group_Names { get; set; }

        [XmlIgnore]
        public Dictionary<String, Service> Service_Dictionary;

        [XmlArray("Liste_Services"), XmlArrayItem("Service")]
        public XmlDictionaryEntryCollection<String, Service> ServicesXML
        {
            get { return XmlDictionaryEntryCollection<String, Service>.GetEntries(Service_Dictionary); }
            // Rebuilds Service_Dictionary from the deserialized entries.
            set { Service_Dictionary = new Dictionary<String,Service>(value.Dictionary); }
        }

        [XmlElement("registers_display")]
        public String Registers_Display_Service_Key { get; set; } //THE altered service is suppose to be a register

        [XmlElement("firmware_display")]
        public String Firmware_Version_Display_Service_Key { get; set; }

        [XmlElement("mode_commande_in")]
        public String Mode_Command_Access_Service_Key { get; set; }

        [XmlElement("registers_reset")]
        public String Registers_Reset_Service_Key { get; set; }

        [XmlElement("save_registers")]
        public String Registers_Saving_Service_Key { get; set; }

        [XmlElement("mode_commande_out")]
        public String Mode_Command_Out_Service_Key { get; set; }

        [XmlArray("warning_1_treatment"), XmlArrayItem("register")]//It doesn't save the altered register
        public List<String> Warning_1_List_Registers;

        [XmlArray("warning_2_treatment"), XmlArrayItem("register")]//Saving needed on register list
        public List<String> Warning_2_List_Registers;

        [XmlArray("Interface_Parameter_List"), XmlArrayItem("Interface_Parameter")]
        public List<String> Communication_Parameter_Service_Keys;

        [XmlElement("local_address")]
        public String Local_Address_Service_Key { get; set; }

        [XmlElement("bluetooth_scan")]
        public String Bluetooth_Scan_Service_Key { get; set; }

        [XmlElement("bluetooth_status_connection")]
        public String Bluetooth_Status_Connexion_Service_Key { get; set; }

        [XmlElement("connect_to_bluetooth")]
        public String Connect_To_Bluetooth_Device_Service_Key { get; set; }

        [XmlElement("disconnect_bluetooth")]
        public String Disconnect_Bluetooth_Service_Key { get; set; }

        [XmlElement("pin_code_enable")]
        public String Pin_Code_Enable_Service_Key { get; set; }

        [XmlElement("pin_code_value_register")]
        public String Pin_Code_Value_Service_Key { get; set; }

        [XmlElement("pin_code_desactivation")]
        public String Pin_Code_Desactivation_Service_Key { get; set; }

        [XmlIgnore]
        public string Pin_Code_Current_Value { get; set; }

        [XmlElement("Interface_Update_On_Modify")]
        public bool Interface_Update_On_Modify { get; set; }

        

        //#################################

        public ZENMETRO_Management()
        {
            // Starts true, so the first Dispose or finalizer tries to leave command mode even if
            // it was never entered.
            Command_Mode_On = true;
            Waiting_Operation = new List<Operation_Description>();
            _Message_To_IHM = new List<String>();
            _Message_Target = "";
            Data_Ready = false;
            Waiting_Data_Mutex = new Mutex();
            Waiting_Operation_Mutex = new Mutex();
            Product_Status = Status_Product_enum.PRODUCT_READY;
            // The worker starts before Initialize_Communication_Interface has set
            // _Interface_Communication. No operation may be queued before that call. The thread is
            // a foreground thread, so the process keeps running until it is aborted in Dispose or
            // the finalizer.
            Running_Thread = new Thread(Status_Treatment);

            Running_Thread.Start();
            Timeout_Reach = false;
            // Created disabled with an infinite due time. It only fires after a Change call arms
            // it.
            Instruction_Timer = new Timer(this.Callback_Timeout, null, Timeout.Infinite, 200);
            Interface_Update_On_Modify = true;
        }

        /// <summary>
        /// Leaves command mode without saving registers.
        /// </summary>
        ~ZENMETRO_Management()
        {
            if (Command_Mode_On)
            {
                Mode_Command_Desactivation();
            }
            _Interface_Communication.Dispose();
            Running_Thread.Abort();
        }

        /// <summary>
        /// Returns true on failure. When saving is requested outside command mode, command mode is
        /// entered first so the save command can be sent. If command mode is off and no save is
        /// requested, nothing is sent and true is returned.
        /// </summary>
        public Boolean Dispose(Boolean Saving_Registers)
        {
            Boolean Fail = true;
            if (Saving_Registers && !Command_Mode_On)
            {
                Mode_Command_Activation();
            }
            if (Command_Mode_On)
            {
                Fail = Mode_Command_Desactivation(Saving_Registers);
            }
            _Interface_Communication.Dispose();
            Running_Thread.Abort();

            return Fail;
        }

        

        #region ProductManagement

        /// <summary>
        /// This function is to ask the Mode Command In
        /// </summary>
        private Boolean Mode_Command_Activation()
        {
            
            // Any answer other than NO_REPLY or PORT_FAILURE, including "ERROR", counts as being
            // in command mode. The pin code is sent only then.
            String Result = Service_Sending_To_Communication_Interface(Mode_Command_Access_Service_Key);
            switch (Result)
            {
                case "NO_REPLY":
                case "PORT_FAILURE":
                    Command_Mode_On = false;
                    break;

                default:
                    Command_Mode_On = true;
                    Pin_Code_Management();
                    break;
            }

            
            return Command_Mode_On;
        }

        /// <summary>
        /// Returns true on failure. It succeeds only when the exit reply string equals the
        /// Warning_1 text of the exit service. A failed exit leaves Command_Mode_On true.
        /// </summary>
        private Boolean Mode_Command_Desactivation(Boolean Registers_Saving = false)
        {
            Boolean Fail = true;
            if (Registers_Saving)
            {
                Service_Sending_To_Communication_Interface(Registers_Saving_Service_Key);
            }
            // Spaces the exit command from the save command and from the next command.
            Thread.Sleep(200);
            String Result = Service_Sending_To_Communication_Interface(Mode_Command_Out_Service_Key);
            if (Result == Service_Dictionary[Mode_Command_Out_Service_Key].Warning_1)
            {
                Fail = false;
            }
            else
            {
                Fail = true;
            }
            Thread.Sleep(200);
            Command_Mode_On = !Fail;             
            return Fail;
        }

        private void Interface_Communication_Setup(String Service_Name)
        {
            // Set_Port_Parameters receives Extra_Function first and the software value second.
            List<String> Argument_Current = new List<string>{
                Service_Dictionary[Service_Name].Extra_Function,
                Service_Dictionary[Service_Name].Software_Current_Value()
            };
            _Interface_Communication.Set_Port_Parameters(Argument_Current);
        }

        /// <summary>
        /// Sends one service and waits in two phases. First it waits up to the service Timeout for
        /// a first byte, then it collects for another full Timeout window. There is no end-of-reply
        /// marker, so a reply always costs at least that second window. With Timeout 300 and a
        /// first byte after 50 ms, the call returns after about 350 ms. It returns "PORT_FAILURE"
        /// when the port could not be opened, "NO_REPLY" when no byte came, and otherwise the
        /// Check_Command_Response result.
        /// </summary>
        private String Service_Sending_To_Communication_Interface(String Service_Name, String Message_Type = "WRITING_REGISTER")
        {
            // Cleared before the timer is armed, so a flag left over from an earlier call cannot
            // end this wait at once.
            Timeout_Reach = false;
            if (!_Interface_Communication.Status_Port())
            {
                _Interface_Communication.Open_Port();
            }
            // Entering command mode waits the service Timeout before sending anything, as a guard
            // time on the line.
            if (Service_Name == Mode_Command_Access_Service_Key)
            {
                Thread.Sleep(Service_Dictionary[Service_Name].Timeout);
            }
            if (_Interface_Communication.Status_Port())
            {
                // Stale bytes are discarded so they cannot be mistaken for the start of this
                // reply.
                _Interface_Communication.Flush_Buffers();
                _Interface_Communication.Write_Data(Service_Dictionary[Service_Name].Message_Construct(Message_Type));
                Instruction_Timer.Change(Service_Dictionary[Service_Name].Timeout, 500);

                while ((!_Interface_Communication.Data_In_Buffer()) && (!Timeout_Reach)) // Waiting for data received on communication port
                {
                    Thread.Sleep(1);
                }
                // The timer is stopped and then re-armed below, so the collection window counts
                // from the first byte and not from the send.
                Instruction_Timer.Change(Timeout.Infinite, Timeout.Infinite);
                
                
                if (!Timeout_Reach)
                {
                    String Answer = "";
                    Instruction_Timer.Change(Service_Dictionary[Service_Name].Timeout, 500);
                    while (!Timeout_Reach)
                    {
                        if (_Interface_Communication.Data_In_Buffer())
                        {
                            Answer += _Interface_Communication.Read_Data();
                        }
                    }
                    Instruction_Timer.Change(Timeout.Infinite, Timeout.Infinite);

                    return Check_Command_Response(Service_Name, Answer, Message_Type);
                }
                Instruction_Timer.Change(Timeout.Infinite, Timeout.Infinite);
                return "NO_REPLY";
            }

            Instruction_Timer.Change(Timeout.Infinite, Timeout.Infinite);
            return "PORT_FAILURE";
        }

        

        /// <summary>
        /// Data_Read_To_IHM starts null, so this must only be called after a
        /// DATA_READING_ON_COMMUNICATION operation has run. Reading consumes the data.
        /// </summary>
        public String Data_Reading_On_Communication_Interface()
        {
            Waiting_Data_Mutex.WaitOne();
            String Temporary_Data = Data_Read_To_IHM.ToString();
            Data_Read_To_IHM = "";
            Waiting_Data_Mutex.ReleaseMutex();
            Data_Ready = false;
            return Temporary_Data;
        }

        /// <summary>
        /// Leaves command mode so that what is read is the raw data stream. The flush discards the
        /// reply to the exit command. When nothing is waiting, any unread earlier data is cleared.
        /// </summary>
        private void Reading_Temporary_Data()
        {
            if (Command_Mode_On)
            {
                Mode_Command_Desactivation();
                Thread.Sleep(10);
                _Interface_Communication.Flush_Buffers();
            }
            if (_Interface_Communication.Data_In_Buffer())
            {
                Waiting_Data_Mutex.WaitOne();
                Data_Read_To_IHM += _Interface_Communication.Read_Data();
                Waiting_Data_Mutex.ReleaseMutex();
            }
            else
            {
                Waiting_Data_Mutex.WaitOne();
                Data_Read_To_IHM = "";
                Waiting_Data_Mutex.ReleaseMutex();
            }
        }

        #endregion

        #region Working With Service

        /// <summary>
        /// This function will ask the product the actual value of this register if the actual value in ZENMETRO is update but just if value update in product is not already ask
        /// <param name="Service_Name"> Name of the register that we want to check because of warning 1</param>
        /// </summary>
        private void Reading_Register_Value(String Service_Name)
        {
            // On NO_REPLY, command mode is re-entered once and the read retried once. A usable
            // reply is longer than 5 characters and holds "name = value". Only the text between
            // the first and the second '=' is kept, trimmed, so "BAUD = 9600\r\n" gives "9600".
            // Parse or value errors are dropped by the catch.
            String Result = "";
            if (!Command_Mode_On)
            {
                Mode_Command_Activation();
                Thread.Sleep(100);
            }
            if (Command_Mode_On)
            {
                Result = Service_Sending_To_Communication_Interface(Service_Name, "READING_REGISTER");
                Product_Status = Status_Product_enum.PRODUCT_READY;
                if (Result == "NO_REPLY")
                {
                    if (Mode_Command_Activation())
                    {
                        Result = Service_Sending_To_Communication_Interface(Service_Name, "READING_REGISTER");
                        Product_Status = Status_Product_enum.PRODUCT_READY;
                    }
                    else
                    {
                        Product_Status = Status_Product_enum.NO_PRODUCT_RESPONSE;
                    }
                }
            }
            if ((Result != "NO_REPLY") && (Result != "ERROR") && (Result != "CONFIRMATION") && (Result.Length > 5)) // So it's not an error and it has the good length to get information
            {
                try
                {
                    String[] Command_Result = Result.Split('=');
                    List<String> Temporary = new List<string> { Command_Result[1].Trim() };
                    Service_Dictionary[Service_Name].Parameter_Current_Value_Modify_From_ZENMETRO(Temporary);
                    Service_Dictionary[Service_Name].ZENMETRO_Value_Update = true;
                    Service_Dictionary[Service_Name].IHM_Value_Actualization = false;
                }
                catch { }
            }
        }

        /// <summary>
        /// This function will send the message of the service if the value of ZENMETRO is already save inside of the product
        /// Warning one will not be sent, because it's not a register, so the value will not be send
        /// </summary>
        /// <param name="Waiting_Service"> Service that we want to check if it's possible to warning one </param>
        private void Service_Sending_Management(String Waiting_Service)
        {
            // On NO_REPLY, command mode is forced off, re-entered and the send retried once. Only
            // NO_REPLY and PORT_FAILURE skip the follow-up treatment, so "ERROR" and raw data
            // still reach it.
            String Result = "";
            
            List<String> Waiting_Error = new List<string> { "NO_REPLY", "PORT_FAILURE" };
            
            if (!Command_Mode_On)
            {
                Mode_Command_Activation();
            }

            Result = Service_Sending_To_Communication_Interface(Waiting_Service);
            
            if (Result == "NO_REPLY")
            {
                Command_Mode_On = false;
                if (Mode_Command_Activation())
                {
                    Result = Service_Sending_To_Communication_Interface(Waiting_Service);
                }
                else
                {
                    Command_Mode_On = false;
                    Product_Status = Status_Product_enum.NO_PRODUCT_RESPONSE;
                }
            }

            if (!Waiting_Error.Contains(Result))
            {
                Management_Treatment_After_Confirmation(Waiting_Service, Result);
            }
        }

        /// <summary>
        /// This function will modify the ZENMETRO current value of the value
        /// </summary>
        /// <param name="Service_Name"> Service that will have his ZENMETRO current value changed </param>
        /// <param name="Values_List"> All current value for the service (It should be only the current value of the service, not the min and max) </param>
        public void Set_Service_Current_Value_From_IHM(String Service_Name, List<String> Values_List)
        {
            Service_Dictionary[Service_Name].Parameter_Current_Value_Modify_From_IHM(Values_List);
        }

        /// <summary>
        /// This function will modify the ZENMETRO current value of the value
        /// </summary>
        /// <param name="Service_Name"> Service that will have his ZENMETRO current value changed </param>
        /// <param name="Values_List"> All current value for the service (It should be only the current value of the service, not the min and max) </param>
        public void Set_Service_Current_Value_From_ZENMETRO(String Service_Name, List<String> Values_List)
        {
            Service_Dictionary[Service_Name].Parameter_Current_Value_Modify_From_ZENMETRO(Values_List);
        }

        /// <summary>
        /// This function will check that the current value of this register is now update on ZENMETRO and ready to be 
        /// read by the IHM to be displayed when load the page.
        /// </summary>
        /// <param name="Service_Name">Name of the service that we want to know if his value is already reading from ZENMETRO or not</param>
        /// <returns>Boolean that will tell the IHM that the actual value is updated or not</returns>
        public Boolean Get_Service_Current_Value(String Service_Name)
        {
            // True only between the moment a result is placed for this service and the next read
            // of Message_To_IHM.
            if (Service_Name == _Message_Target)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function will return the register value that contained in the ZENMETRO
        /// </summary>
        /// <param name="Register_Name">Register Name that we want the value from</param>
        /// <returns>Current value that is present in the ZENMETRO</returns>
        public String Get_Register_Product_Current_Value(String Register_Name)
        {
            // Runs a blocking serial round trip on the caller's thread, outside the operation
            // queue.
            Reading_Register_Value(Register_Name);
            return Service_Dictionary[Register_Name].Product_Current_Value();
        }

        /// <summary>
        /// This function will modify the current message 
        /// </summary>
        /// <param name="Service_Name">Service name that we want to update the information</param>
        private void Place_Service_Current_Value(String Service_Name)
        {
            // The product is queried only when the value is not already marked as read from it.
            if (!Service_Dictionary[Service_Name].ZENMETRO_Value_Update)
            {
                Reading_Register_Value(Service_Name);
            }
            lock (_Message_To_IHM)
            {
                _Message_Target = Service_Name;
                _Message_To_IHM.AddRange(Service_Dictionary[Service_Name].Parameter_Current_Value_To_IHM());
            }
            
        }

        public List<String> Get_Register_IHM_Current_Value(String Register_Name)
        {
            // Each read from the product sets this flag back to false, so true means the IHM has
            // taken the latest value.
            Service_Dictionary[Register_Name].IHM_Value_Actualization = true;
            return Service_Dictionary[Register_Name].Parameter_Current_Value_To_IHM();
        }

        public Boolean Get_Register_Actualization_Status(String Service_Name)
        {
            return Service_Dictionary[Service_Name].IHM_Value_Actualization;
        }

        /// <summary>
        /// Command mode is left first so the text goes out as plain data, not as a command.
        /// </summary>
        private void Waiting_Data_Treatment(String Waiting_Data_To_Send)
        {
            if (Command_Mode_On)
            {
                Mode_Command_Desactivation();
            }
            _Interface_Communication.Write_Data(Waiting_Data_To_Send);
        }

        /// <summary>
        /// Every "Registre" service is marked stale, so the next read order queries the product
        /// again. Communication parameters return to their defaults and the port is reconfigured at
        /// once when Interface_Update_On_Modify is set.
        /// </summary>
        private void Reset_Registers_Treatment()
        {
            foreach (Service Service_Treated in Service_Dictionary.Values)
            {
                if (Service_Treated.Service_Type == "Registre")
                {
                    Service_Treated.ZENMETRO_Value_Update = false;
                }
                // If the changed register is a register who has consequture for the communication interface
                if (Communication_Parameter_Service_Keys.Contains(Service_Treated.Name))
                {
                    Service_Treated.Reset_Parameters();
                    if (Interface_Update_On_Modify)
                    {
                        Interface_Communication_Setup(Service_Treated.Name);
                    }
                }
            }
        }

        /// <summary>
        /// This function will treat the Registers_Display order
        /// This order need an ASCII answer
        /// </summary>
        /// <param name="Command_Result"> Data that has to be treated to have all of the registers values</param>
        private void Global_Reading_Registers_Treatment(String Command_Result)
        {
            // Every character of Response_Separator splits on its own, so "\r\n" leaves empty
            // entries between lines. These are skipped by the length test. The name part is not
            // trimmed and must match a dictionary key exactly. Unknown names and entries without
            // '=' are dropped by the catch.
            String[] Temporary_String_Table = Command_Result.Split(Service_Dictionary[Registers_Display_Service_Key].Response_Separator.ToCharArray());
            //The serial split need to have a string with a name register and another one with his parameter value
            //Phrase of the splat is under the form : nom_service\t=\tvaleur_service\r\n
            foreach (String Service_Name_Value in Temporary_String_Table)
            {
                // So it's not an empty string because of the last value, also if the string actual doesn't contains '=' 
                // an exception may occur
                if (Service_Name_Value.Length > 5)
                {
                    String[] Service_Information = Service_Name_Value.Split('=');
                    try
                    {
                        String Service_Name = Service_Information[0];
                        String Current_Value = Service_Information[1].Trim(); //It will cut the whitespace at the begin and the end of the string

                        List<String> Current_Temporary_List = new List<string> { Current_Value };
                        Service_Dictionary[Service_Name].Parameter_Current_Value_Modify_From_ZENMETRO(Current_Temporary_List);
                        Service_Dictionary[Service_Name].ZENMETRO_Value_Update = true;
                        Service_Dictionary[Service_Name].IHM_Value_Actualization = false; //So it will actualize the chosen on the IHM
                        // This value just have some new value
                        // If the changed register is a register who has consequture for the communication interface
                        if (Communication_Parameter_Service_Keys.Contains(Service_Name))
                        {
                            if (Interface_Update_On_Modify)
                            {
                                Interface_Communication_Setup(Service_Name);
                            }
                        }
                    }
                    catch { }
                }
            }
            
        }

        /// <summary>
        /// This Thread function manage the status of the product, by checking if there stop caused, do any operation
        /// </summary>
        private void Status_Treatment()
        {
            // Worker loop that runs queued operations one at a time from the head of the list.
            // Waiting_Operation_Mutex is held for the whole operation, including serial round
            // trips. Ask_Operation, Get_Operation_To_Do_Count and Cancel_All_Operations therefore
            // block until the current operation finishes.
            Int32 Operations_To_Do = 0;
            
            while (true)
            {
                Thread.Sleep(5); /////////////THE TIME IS IMPORTANT

                Waiting_Operation_Mutex.WaitOne();
                Operations_To_Do = Waiting_Operation.Count;
                Waiting_Operation_Mutex.ReleaseMutex();
                
                if (Operations_To_Do != 0)
                {
                    Product_Status = Status_Product_enum.BUSY;
                    do
                    {
                        Waiting_Operation_Mutex.WaitOne();

                        switch (Waiting_Operation[0].Operation_Type)
                        {
                            case Product_Management_Operation.SERVICE_SENDING:
                                Service_Sending_Management(Waiting_Operation[0].Operation_Arguments[0]);
                                break;

                            case Product_Management_Operation.SERVICE_VALUES_MODIFICATION:
                                List<String> Temp_List = Waiting_Operation[0].Operation_Arguments;
                                String Service_Name_Temp = Temp_List[0];
                                // This removes the service name from the same list object that was
                                // passed to Ask_Operation, so the caller's list also loses its
                                // first element. The rest of the list becomes the new values.
                                Temp_List.RemoveAt(0);
                                Set_Service_Current_Value_From_IHM(Service_Name_Temp, Temp_List);
                                //It directly send the register value to the product to update it
                                Waiting_Operation.Add(new Operation_Description
                                {
                                    Operation_Arguments = new List<string> { Service_Name_Temp },
                                    Operation_Type = Product_Management_Operation.SERVICE_SENDING
                                });
                                Register_Not_Save = true;
                                break;

                            case Product_Management_Operation.DATA_WRITING_ON_COMMUNICATION:
                                Waiting_Data_Treatment(Waiting_Operation[0].Operation_Arguments[0]);
                                break;

                            case Product_Management_Operation.SERVICE_READING_ORDER :
                                Place_Service_Current_Value(Waiting_Operation[0].Operation_Arguments[0]);
                                break;
                            
                            case Product_Management_Operation.DATA_READING_ON_COMMUNICATION :
                                Reading_Temporary_Data();
                                // Set even when nothing was read, so Data_Ready means the read
                                // ran, not that data arrived.
                                Data_Ready = true;
                                break;

                            case Product_Management_Operation.MODE_COMMAND_OUT :
                                Mode_Command_Desactivation();
                                Thread.Sleep(10);
                                break;

                            case Product_Management_Operation.GLOBAL_READING_REGISTERS :
                                // Baud_Rate must be a decimal integer string or Convert throws
                                // here on the worker thread. Above 2400 baud one bulk display
                                // command is queued. At 2400 or below, one read order per register
                                // is queued instead.
                                if (Convert.ToInt64(_Interface_Communication.Baud_Rate) > 2400)
                                {
                                    Waiting_Operation.Add(new Operation_Description
                                    {
                                        Operation_Arguments = new List<string> { Registers_Display_Service_Key },
                                        Operation_Type = Product_Management_Operation.SERVICE_SENDING
                                    });
                                }
                                else
                                {
                                    //Adding the registers to read after this way
                                    foreach (String Temp_Register in Get_Services_Name())
                                    {
                                        Waiting_Operation.Add(new Operation_Description
                                        {
                                            Operation_Arguments = new List<string> { Temp_Register },
                                            Operation_Type = Product_Management_Operation.SERVICE_READING_ORDER
                                        });
                                    }
                                }
                                break;

                            case Product_Management_Operation.ABORT_OPERATIONS :
                                Waiting_Operation.Clear();
                                _Interface_Communication.Flush_Buffers();
                                break;

                            case Product_Management_Operation.DEFAULT_OPERATION :
                                break;
                        }

                        // Operations queued while handling go to the tail, so removing index 0
                        // still drops the one just handled. After ABORT_OPERATIONS the list is
                        // empty, and this guard keeps RemoveAt from throwing.
                        if (Waiting_Operation.Count != 0)
                        {
                            Waiting_Operation.RemoveAt(0);
                        }
                        Operations_To_Do = Waiting_Operation.Count;
                        Waiting_Operation_Mutex.ReleaseMutex();
                    } while (Operations_To_Do != 0);
                }
            }
        }

        /// <summary>
        /// This function is to ask the management thread to do the following operation
        /// </summary>
        /// <param name="Operation_Type">Type of the operation that we want the product management to do (more detail on Product_Management_operation)</param>
        /// <param name="Arguments">List of string to have all of the usefull parameter to do the operation</param>
        public void Ask_Operation(Product_Management_Operation Operation_Type, List<String> Arguments)
        {
            // BUSY is set before enqueuing, so callers see it at once. The Arguments list is
            // stored as given, not copied.
            Product_Status = Status_Product_enum.BUSY;
            Waiting_Operation_Mutex.WaitOne();
            Waiting_Operation.Add(new Operation_Description { Operation_Type = Operation_Type, Operation_Arguments = Arguments });
            Waiting_Operation_Mutex.ReleaseMutex();
        }

        public String Get_Operation_To_Do_Count()
        {
            String returned = "";
            Waiting_Operation_Mutex.WaitOne();
            returned = Waiting_Operation.Count.ToString();
            Waiting_Operation_Mutex.ReleaseMutex();
            return returned;
        }

        /// <summary>
        /// Only services of type "Registre", in dictionary enumeration order.
        /// </summary>
        public List<String> Get_Services_Name()
        {
            List<String> Return_Service_Name = new List<string>();
            Dictionary<String, Service>.KeyCollection Temp_Service_Name = Service_Dictionary.Keys;

            foreach (String Temporary in Temp_Service_Name)
            {
                if (Service_Dictionary[Temporary].Service_Type == "Registre")
                {
                    Return_Service_Name.Add(Temporary);
                }
            }

            return Return_Service_Name;
        }

        /// <summary>
        /// Unknown selectors return an empty list.
        /// </summary>
        public List<String> Service_Select_Informations(String Service_Name, Information_Type Selected_Information)
        {
            switch (Selected_Information)
            {
                case Information_Type.SERVICE_DESCRIPTION:
                    return new List<string> { Service_Dictionary[Service_Name].Description };

                case Information_Type.SERVICE_LABEL:
                    return new List<string> { Service_Dictionary[Service_Name].Label };

                case Information_Type.SERVICE_TYPE:
                    return Service_Dictionary[Service_Name].Parameter_Type();

                case Information_Type.SERVICE_VALUES:
                    return Service_Dictionary[Service_Name].Parameter_Values();

                case Information_Type.SERVICE_GROUP:
                    return new List<string> { Service_Dictionary[Service_Name].Group_Name };

                case Information_Type.SERVICE_EDITABLE:
                    return new List<string> { Service_Dictionary[Service_Name].Writable_Property().ToString() };

                default:
                    return new List<string>();
            };
        }

        /// <summary>
        /// This function is made to be executed on the startup of the code
        /// From actual files, the loading interface is sendind the given communication interface used on ZENMETRO construction
        /// </summary>
        /// <param name="Local_Interface">Interface Communication that will be used for the progam interaction with client</param>
        public void Initialize_Communication_Interface(Interface_Port_Série.Interface_Port_Série Local_Interface)
        {
            _Interface_Communication = Local_Interface;
        }

        

        #endregion

        #region Management After Service Confirmation



        /// <summary>
        /// This function is to manage everything that is dependent on a system that has been processed in ZENMETRO like Communication interface configuration
        /// </summary>
        /// <param name="Service_Treated"> Service that has been processed </param>
        /// <param name="Command_Result"> Result that has been return by this processing </param>
        private void Management_Treatment_After_Confirmation(String Service_Treated, String Command_Result)
        {
            // PRODUCT_READY is set before the warning and saving checks, so those can override it.
            // Any reply to a register, including "ERROR", marks the registers as not saved.
            if (Service_Treated == Registers_Display_Service_Key)
            {
                Global_Reading_Registers_Treatment(Command_Result); //This operation have to data receive, so this is not a confirmation type function
            }
            if (Service_Treated == Registers_Reset_Service_Key)
            {
                Reset_Registers_Treatment();
                Register_Not_Save = true;
            }

            // If the changed register is a register who has consequture for the communication interface
            if (Communication_Parameter_Service_Keys.Contains(Service_Treated))
            {
                if (Interface_Update_On_Modify)
                {
                    Interface_Communication_Setup(Service_Treated);
                }
            }

            #region BLUETOOTH MANAGEMENT

            // The Bluetooth handlers write _Message_To_IHM and _Message_Target, which the
            // Message_To_IHM getter drains under the same lock.
            lock (_Message_To_IHM)
            {
                if (Service_Treated == Bluetooth_Scan_Service_Key)
                {
                    Bluetooth_Scanning_Treatment(Command_Result);
                }
                if (Service_Treated == Bluetooth_Status_Connexion_Service_Key)
                {
                    Bluetooth_Status_Treatment(Command_Result);
                }
                if (Service_Treated == Connect_To_Bluetooth_Device_Service_Key)
                {
                    Bluetooth_Connect_To_Remote_Treatment(Command_Result);
                }
                if (Service_Treated == Disconnect_Bluetooth_Service_Key)
                {
                    Bluetooth_Disconnect_To_Remote_Treatment(Command_Result);
                }
            }
            #endregion
            
            if (Service_Treated == Pin_Code_Value_Service_Key)
            {
                Pin_Code_Current_Value = Service_Dictionary[Pin_Code_Value_Service_Key].Product_Current_Value();
            }
                        
            Product_Status = Status_Product_enum.PRODUCT_READY;

            if (Get_Services_Name().Contains(Service_Treated))
            {
                Register_Not_Save = true;
                Treatment_Warning(Command_Result);
            }
            // A save answered with exactly the Warning_1 text of the save service means the
            // product refused the parameter set. The registers then stay marked as not saved.
            if (Service_Treated == Registers_Saving_Service_Key)
            {
                Service Temporary = Service_Dictionary[Service_Treated];
                if (Command_Result == Temporary.Warning_1)
                {
                    Product_Status = Status_Product_enum.INVALID_PARAMETERS_COHERENCY;
                    Register_Not_Save = true;
                }
                else
                {
                    Register_Not_Save = false;
                }
                
            }
        }

        

        private void Bluetooth_Scanning_Treatment(String Command_Result)
        {
            // Fragments are kept only when they start with 12 hex digits, and the regex is
            // anchored only at the start. "Address=00A0C9123456, ClassOfDevice=5A020C\n\r" yields
            // "00A0C9123456". The 6-digit class fragment is dropped.
            Regex BDAddressRegex = new Regex("^([A-Fa-f0-9]){12,12}");
            foreach (String Addr in Command_Result.Split(new String[]{"Address=", ", ClassOfDevice=", "\n\r"}, StringSplitOptions.RemoveEmptyEntries))
            {
                 if (BDAddressRegex.IsMatch(Addr))
                 {
                    _Message_To_IHM.Add(Addr);
                 }
            }
            _Message_Target = Bluetooth_Scan_Service_Key;
        }

        /// <summary>
        /// "True" only for an exact "CONFIRMATION" result.
        /// </summary>
        private void Bluetooth_Connect_To_Remote_Treatment(String Command_Result)
        {
            if (Command_Result == "CONFIRMATION")
            {
                _Message_To_IHM.Add("True");
            }
            else
            {
                _Message_To_IHM.Add("False");
            }
            _Message_Target = Connect_To_Bluetooth_Device_Service_Key;
        }

        /// <summary>
        /// "True" only for an exact "CONFIRMATION" result.
        /// </summary>
        private void Bluetooth_Disconnect_To_Remote_Treatment(String Command_Result)
        {
            if (Command_Result == "CONFIRMATION")
            {
                _Message_To_IHM.Add("True");
            }
            else
            {
                _Message_To_IHM.Add("False");
            }
            _Message_Target = Disconnect_Bluetooth_Service_Key;
        }

        private void Bluetooth_Status_Treatment(String Command_Result)
        {
            // TrimEnd with an empty array trims white space. Anything other than exactly "LINK
            // RELEASED" is reported as connected.
            if (Command_Result.TrimEnd(new char[] {}) == "LINK RELEASED")
            {
                _Message_To_IHM.Add("False");
            }
            else
            {
                _Message_To_IHM.Add("True");
            }
            _Message_Target = Bluetooth_Status_Connexion_Service_Key;
        }



        /// <summary>
        /// Runs on a timer thread. The flag is volatile so the polling loops see it. Disabling the
        /// timer here keeps the 500 ms period from firing again.
        /// </summary>
        private void Callback_Timeout(Object StateInfo)
        {
            Timeout_Reach = true;
            Instruction_Timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        #endregion

        #region Global ZENMETRO Management

        

        /// <summary>
        /// This function return the current value that is on the ZENMETRO communication
        /// </summary>
        /// <param name="Parameter_Name">Serial Parameter name that we want the actual value</param>
        /// <returns>Response to the request under form of string</returns>
        public String Communication_Current_Value(Serial_Parameter Parameter_Name)
        {
            // Unknown parameters return an empty string.
            switch (Parameter_Name)
            {
                case Serial_Parameter.BAUDRATE:     return _Interface_Communication.Baud_Rate;
                case Serial_Parameter.DATA_BITS:    return _Interface_Communication.Data_Bits;
                case Serial_Parameter.HANDSHAKE:    return _Interface_Communication.FlowControl;
                case Serial_Parameter.PARITY:       return _Interface_Communication.Parity_Value;
                case Serial_Parameter.PORT_NAME:    return _Interface_Communication.Port_Name;
                case Serial_Parameter.STOP_BITS:    return _Interface_Communication.Stop_Bits;
                case Serial_Parameter.OUT_BUFFER_EMPTY: return _Interface_Communication.OutPut_Buffer_Empty;

                default: return "";
            }
        }

        private void Treatment_After_Saving()
        {
            Register_Not_Save = false;
        }

        /// <summary>
        /// Reading_Register_Value sets PRODUCT_READY. The WARNING_1 state, set after its loop,
        /// survives. The WARNING_2 state, set before its loop, is overwritten by any read that gets
        /// sent.
        /// </summary>
        private void Treatment_Warning(String Warning_Label)
        {
            if (Warning_Label == "WARNING_1")
            {
                foreach (String Temp_Service_Name in Warning_1_List_Registers)
                {
                    Get_Register_Product_Current_Value(Temp_Service_Name); //For each of the register altered, it have to ask again to the product
                }
                Product_Status = Status_Product_enum.WARNING_STATE_1;
            }
            if (Warning_Label == "WARNING_2")
            {
                Product_Status = Status_Product_enum.WARNING_STATE_2;
                foreach (String Temp_Service_Name in Warning_2_List_Registers)
                {
                    Get_Register_Product_Current_Value(Temp_Service_Name);
                }
            }
        }

        /// <summary>
        /// Cancelling all of the operation and also the communication 
        /// </summary>
        public void Cancel_All_Operations()
        {
            // Blocks until the worker finishes its current operation, because the worker holds
            // this mutex while working.
            Waiting_Operation_Mutex.WaitOne();
            Waiting_Operation.Clear();
            Waiting_Operation_Mutex.ReleaseMutex();
            _Interface_Communication.Flush_Buffers();
        }

        #endregion

        #region ZENMETRO Service Reading Management

        private String Check_Command_Response(String Service_Name, String Data_Received, String Message_Type)
        {
            // The acknowledge must start the reply. Warning_1 is looked for only in acknowledged
            // replies, and Warning_2 only in unacknowledged ones. The nonacknowledge must match
            // the whole reply exactly. Any other reply comes back as raw data, so callers treat
            // unrecognised strings as payload.
            if ((Data_Received.Contains(Service_Dictionary[Service_Name].Acknowledge)) && (Data_Received.IndexOf(Service_Dictionary[Service_Name].Acknowledge) == 0))
            //Only reidect it, if the beginning of the data is equal to ack, not only the data already contains acknowledge
            {
                if (Service_Dictionary[Service_Name].Warning_1 != null)
                {
                    if (Data_Received.Contains(Service_Dictionary[Service_Name].Warning_1))
                    {
                        return "WARNING_1";
                    }
                    else
                    {
                        return "CONFIRMATION";
                    }
                }
                else
                {
                    return "CONFIRMATION";
                }
            }
            else if (Data_Received == Service_Dictionary[Service_Name].Nonacknowledge)
            {
                return "ERROR";
            }
            else if ((Message_Type == "WRITING_REGISTER") && (Data_Received.Length == 0) && (Service_Dictionary[Service_Name].GetType() == typeof(Register)))
            {
                return "NO_REPLY";
            }
            else
            {
                if (Service_Dictionary[Service_Name].Warning_2 != null)
                {
                    if (Data_Received.Contains(Service_Dictionary[Service_Name].Warning_2))
                    {
                        return "WARNING_2";
                    }
                    else
                    {
                        return Data_Received;
                    }
                }
                else
                {
                    return Data_Received;
                }
            }
        }


        /// <summary>
        /// Check the value of the product pin code and compare it to the current ZENMETRO pin code
        /// If it's different, it will set the new value on ZENMETRO and send it to the product
        /// </summary>
        private void Pin_Code_Management()
        {
            // Only acts when a pin value key is set and the enable service's value converts to
            // true. Convert.ToBoolean accepts only "True" or "False" text. The cached pin is used,
            // falling back once to the product value. The reply to the deactivation send is
            // ignored.
            if ((Pin_Code_Value_Service_Key != null) && (Convert.ToBoolean(Service_Dictionary[Pin_Code_Enable_Service_Key].Software_Current_Value())))
            {
                if (Pin_Code_Current_Value == null)
                {
                    Pin_Code_Current_Value = Service_Dictionary[Pin_Code_Value_Service_Key].Product_Current_Value();
                }
                Set_Service_Current_Value_From_IHM(Pin_Code_Desactivation_Service_Key, new List<String>{Pin_Code_Current_Value});
                Service_Sending_To_Communication_Interface(Pin_Code_Desactivation_Service_Key);                    
            }
        }
        #endregion
    }
}
