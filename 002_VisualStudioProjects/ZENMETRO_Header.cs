/*
 * Holds one product family's description loaded from XML and drives the serial dialogue with such
 * a product. Set_Communication_Interface turns the user's choices into firmware port settings and
 * opens the port. Connexion_To_Product then tries those settings once or scans the listed ones;
 * each attempt enters command mode and checks the firmware version against the masks. The mask
 * check fills Used_Version_Read, which Version_Analyzer_Check_Version_Compatibility reads
 * afterwards, so that check only makes sense after a successful connection. Every exchange goes
 * through Envoie_Instruction, which blocks the caller until a timer closes the reply window.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Business_Layer_ZENMETRO
{
    public class ZENMETRO_Header
    {
        public string category_product { get; set; }
        [XmlAttribute("name")]
        public string name_family_product;
        public int display_order;
        public string display_name;
        public Instruction_Description command_mode_in;
        public Instruction_Description version_reading;
        public Instruction_Description command_mode_out;
        public Instruction_Description pin_code_access;
        [XmlIgnore()]
        public Dictionary<string, Serial_Parameter_Information> Parameter_Dictionary;
        [XmlArray("Version_List"),XmlArrayItem("Version_Interval")]
        public Version_Container[] Version_List;
        /// <summary>
        /// Serialization view of Parameter_Dictionary: reading wraps the live dictionary, while
        /// assigning copies the received entries into a new dictionary; assigning null throws
        /// NullReferenceException.
        /// </summary>
        [XmlArray("Parameters_List"), XmlArrayItem("Parameter_Information")]
        public XmlDictionaryEntryCollection<string, Serial_Parameter_Information> ServicesXML
        {
            get
            {
                return XmlDictionaryEntryCollection<string, Serial_Parameter_Information>.GetEntries(Parameter_Dictionary);
            }
            set
            {
                Parameter_Dictionary = new Dictionary<string, Serial_Parameter_Information>(value.Dictionary);
            }
        }
        [XmlIgnore()]
        public String Used_Version { get; private set; }
        [XmlIgnore()]
        public bool Product_Pin_Code_IsEnabled { get; private set; }
        [XmlIgnore()]
        public String Pin_Code_Memory { get; private set; }

        //Private
        private List<String> Used_Version_Read = new List<string>();
        /// <summary>
        /// Set in Set_Communication_Interface; decides whether Connexion_To_Product scans port
        /// settings or tries the current ones once.
        /// </summary>
        private bool Scan_Parameters;
        private Interface_Port_Série.Interface_Port_Série Communication_Port;
        private String version_text;
        /// <summary>
        /// Set by the timer thread in Reach_TimeOut and polled by Envoie_Instruction to end its
        /// wait.
        /// </summary>
        private bool TimeOut_Flag;
        private System.Threading.Timer MyTimer_To_Rise_TimeOut_Flag;
        /// <summary>
        /// True while the product is taken to be in command mode; Dispose sends command_mode_out
        /// only when it is set.
        /// </summary>
        private bool Product_Mode_Command_Active;

        public ZENMETRO_Header()
        {
            Communication_Port = new Interface_Port_Série.Interface_Port_Série();
            Used_Version = "";
            Product_Pin_Code_IsEnabled = false;
            Pin_Code_Memory = "";
            TimeOut_Flag = false;
            MyTimer_To_Rise_TimeOut_Flag = new System.Threading.Timer(new System.Threading.TimerCallback(Reach_TimeOut));
            // An infinite due time keeps the timer idle until Envoie_Instruction arms it.
            MyTimer_To_Rise_TimeOut_Flag.Change(System.Threading.Timeout.Infinite, 500);
        }

        /// <summary>
        /// Only a breaking stop leaves command mode and disposes the port; in both cases the port
        /// reference is dropped, so any later call that uses the port throws
        /// NullReferenceException.
        /// </summary>
        public void Dispose(bool Breaking_Stop = false)
        {
            if (Breaking_Stop == true)
            {
                if (Product_Mode_Command_Active == true)
                {
                    Envoie_Instruction(command_mode_out);
                }
                Communication_Port.Dispose();
            }
            Communication_Port = null;
        }

        /// <summary>
        /// Serial_Parameters is a flat list of name/value pairs, such as PORT_NAME, COM3, PARITY,
        /// 1; an odd last element is ignored.
        /// </summary>
        public bool Set_Communication_Interface(List<string> Serial_Parameters, bool Scan_Active)
        {
            Scan_Parameters = Scan_Active;

            Int16 index = 0;
            List<String> Clear_Serial_Parameters = new List<string>();
            
            for (; index < Serial_Parameters.Count - 1; index += 2)
            {
                Clear_Serial_Parameters.Add(Serial_Parameters[index]);
                if (Serial_Parameters[index] == "PORT_NAME")
                {
                    Clear_Serial_Parameters.Add(Serial_Parameters[index + 1]);
                }
                else if(Serial_Parameters[index] == "CMD_MODE_IN")
                {
                    Clear_Serial_Parameters.Add(Serial_Parameters[index + 1]);
                    // The value is a byte written in decimal, and that character repeated three
                    // times becomes the command-mode-in string, so "65" gives "AAA"; the pair is
                    // also passed on to the port.
                    String val = new String(Convert.ToChar(Convert.ToByte(Serial_Parameters[index + 1])), 1);
                    command_mode_in.string_command = val + val + val;
                }
                else
                {
                    // Any other value is an index into the setting's lists, so PARITY with "1"
                    // sends Firmware_Values[1]. An unknown name throws KeyNotFoundException and a
                    // non-numeric index throws FormatException.
                    Clear_Serial_Parameters.Add(Parameter_Dictionary[Serial_Parameters[index]].Firmware_Values[Convert.ToInt16(Serial_Parameters[index + 1])]);
                }
            }

            // A port left open by a failed connection takes no new name
            Communication_Port.Close_Port();
            Communication_Port.Set_Port_Parameters(Clear_Serial_Parameters);
            return Communication_Port.Open_Port();
        }

        public Interface_Port_Série.Interface_Port_Série Get_Communication_Interface()
        {
            return Communication_Port;
        }

        /// <summary>
        /// On failure the port is closed so it can be reconfigured; the return value is the
        /// command-mode state after the attempt.
        /// </summary>
        public Boolean Connexion_To_Product()
        {
            if (Scan_Parameters == true)
            {
                Scan_Parameters_Function();
            }
            else
            {
                Connexion_Sequence();
            }
            if (Product_Mode_Command_Active == false)
            {
                Communication_Port.Close_Port();
            }
            return Product_Mode_Command_Active;
        }

        /// <summary>
        /// Tries the default settings first, then moves through the lists like an odometer, baud
        /// rate fastest, then data bits, parity and stop bits. It stops at the first setting that
        /// enters command mode, or when every list is used up.
        /// </summary>
        private void Scan_Parameters_Function()
        {
            // Starts at -1 because the first attempt uses the default baud rate, so the first step
            // selects list entry 0.
            Int16 baudrate_index = -1;
            Int16 parity_index = 0;
            Int16 data_bits_index = 0;
            Int16 stop_bits_index = 0;
            
            List<String> baudrate_List = Parameter_Dictionary["BAUDRATE"].Firmware_Values;
            List<String> parity_List = Parameter_Dictionary["PARITY"].Firmware_Values;
            List<String> data_bits_List = Parameter_Dictionary["DATA_BITS"].Firmware_Values;
            List<String> stop_bits_List = Parameter_Dictionary["STOP_BITS"].Firmware_Values;

            Interface_Port_Série.Interface_Port_Série Communication_Port_Tmp = Communication_Port;
           
            List<String> Port_Parameters_tmp = new List<string>(3);
            Port_Parameters_tmp.Add("BAUDRATE");
            Port_Parameters_tmp.Add(Parameter_Dictionary["BAUDRATE"].Default_Value);
            Port_Parameters_tmp.Add("DATA_BITS");
            Port_Parameters_tmp.Add(Parameter_Dictionary["DATA_BITS"].Default_Value);
            Port_Parameters_tmp.Add("PARITY");
            Port_Parameters_tmp.Add(Parameter_Dictionary["PARITY"].Default_Value);
            Port_Parameters_tmp.Add("STOP_BITS");
            Port_Parameters_tmp.Add(Parameter_Dictionary["STOP_BITS"].Default_Value);
            Communication_Port_Tmp.Set_Port_Parameters(Port_Parameters_tmp);
            
            do
            {
                // Reports the settings about to be tried; the last argument is always 0 here.
                if (ScanProgressEvent != null) ScanProgressEvent(Communication_Port_Tmp.Baud_Rate, Communication_Port_Tmp.Data_Bits, Communication_Port_Tmp.Parity_Value, Communication_Port_Tmp.Stop_Bits, 0);
                Connexion_Sequence();
                if (Product_Mode_Command_Active == false)
                {
                    // With two baud rates, two data bit sizes and one entry each for parity and
                    // stop bits, the attempts are: defaults, b0, b1, b0 with d1, b1 with d1, and
                    // then the method returns with the flag false.
                    if (baudrate_index < baudrate_List.Count - 1)
                    {
                        baudrate_index++;
                        Communication_Port_Tmp.Set_Port_Parameters(new List<String>(1) { "BAUDRATE", baudrate_List[baudrate_index] });
                    }
                    else
                    {
                        // A used-up list goes back to entry 0 and is sent again together with the
                        // next slower setting once that one moves on.
                        baudrate_index = 0;
                        if ( data_bits_index < data_bits_List.Count - 1)
                        {
                            data_bits_index++;
                            Communication_Port_Tmp.Set_Port_Parameters(new List<String>(2) {"BAUDRATE", baudrate_List[baudrate_index],
                                                                                       "DATA_BITS", data_bits_List[data_bits_index]});
                        }
                        else
                        {
                            data_bits_index = 0;
                            if (parity_index < parity_List.Count - 1)
                            {
                                parity_index++;
                                Communication_Port_Tmp.Set_Port_Parameters(new List<String>(3) {"BAUDRATE", baudrate_List[baudrate_index],
                                                                                           "DATA_BITS", data_bits_List[data_bits_index],
                                                                                           "PARITY", parity_List[parity_index]});
                            }
                            else
                            {
                                parity_index = 0;
                                if (stop_bits_index < stop_bits_List.Count - 1)
                                {
                                    stop_bits_index++;
                                    Communication_Port_Tmp.Set_Port_Parameters(new List<String>(4) {"BAUDRATE", baudrate_List[baudrate_index],
                                                                                               "DATA_BITS", data_bits_List[data_bits_index],
                                                                                               "PARITY", parity_List[parity_index],
                                                                                               "STOP_BITS", stop_bits_List[stop_bits_index]});
                                }
                                else
                                {
                                    // Every list is used up; the port keeps the last settings
                                    // tried.
                                    stop_bits_index = 0;
                                    Product_Mode_Command_Active = false;
                                    return;
                                }
                            }
                        }
                    }
                }
            } while (Product_Mode_Command_Active == false);
        }

        public delegate void ScanProgressEventHandler(String baudrate, String data_bits, String parity, String stop_bits, byte cmd_mode_in);
        public event ScanProgressEventHandler ScanProgressEvent;

        private void Connexion_Sequence()
        {
            String response = Envoie_Instruction(command_mode_in, true);
            // A confirmation or an error reply both count as a product answering. Any other reply,
            // including none at all, counts as no product and clears both state flags.
            if (response == "CONFIRMATION" || response == "ERROR")
            {
                Product_Mode_Command_Active = true;
                Version_Analyzer_Check_Mask();
                if (Product_Mode_Command_Active == false)
                {
                    Envoie_Instruction(command_mode_out);
                }
            }
            else
            {
                Envoie_Instruction(command_mode_out);
                Product_Mode_Command_Active = false;
                Product_Pin_Code_IsEnabled = false;
            }
        }

        /// <summary>
        /// Writes string_command, Command_Parameter and ending_command, waits
        /// Instruction_To_Send.delay milliseconds (checked every 50 ms), then drains the receive
        /// buffer. A reply equal to the confirmation or error text comes back as "CONFIRMATION" or
        /// "ERROR"; anything else, including an empty string when nothing arrived, is returned as
        /// received.
        /// </summary>
        private String Envoie_Instruction(Instruction_Description Instruction_To_Send, bool command_mode_in_instruction = false, String Command_Parameter = "")
        {
            String response = "";

            if (command_mode_in_instruction)
            {
                // Before entering command mode the line is kept silent for the same delay.
                System.Threading.Thread.Sleep(Instruction_To_Send.delay);
            }
            // Flushing first keeps leftover bytes from an earlier exchange out of this reply.
            Communication_Port.Flush_Buffers();
            Communication_Port.Write_Data(Instruction_To_Send.string_command + Command_Parameter + Instruction_To_Send.ending_command);

            /// Awaiting for response
            TimeOut_Flag = false;
            // The due time is the reply window; Reach_TimeOut disarms the timer when it fires, so
            // it fires once per call.
            MyTimer_To_Rise_TimeOut_Flag.Change(Instruction_To_Send.delay, 1000);
            while (TimeOut_Flag == false)
            {
                System.Threading.Thread.Sleep(50);
            }
            while (Communication_Port.Data_In_Buffer() == true)
            {
                response += Communication_Port.Read_Data();
            }
            if (response == Instruction_To_Send.confirmation)
            {
                return "CONFIRMATION";
            }
            else if (response == Instruction_To_Send.error)
            {
                return "ERROR";
            }
            return response;
        }

        /// <summary>
        /// Reads the firmware version. An ERROR reply marks the product as in command mode with the
        /// PIN flag set, and no version is stored.
        /// </summary>
        public bool Version_Analyzer_Check_Mask()
        {
            Boolean check_status = false;
            String firmware_version = Envoie_Instruction(version_reading);
            Int32 index_char_start;

            if (firmware_version == "ERROR")
            {
                Product_Mode_Command_Active = true;
                Product_Pin_Code_IsEnabled = true;
                firmware_version = "";
            }
            else
            {
                foreach (Version_Container Version_Item in Version_List)
                {
                    // Both '#' and any '.' already in the mask become the regex wildcard, and the
                    // match is not anchored, so the mask "V##.#" accepts any text containing V
                    // followed by four characters.
                    System.Text.RegularExpressions.Regex regex_reading = new System.Text.RegularExpressions.Regex(Version_Item.version_mask.Replace("#", "."));
                    if (regex_reading.IsMatch(firmware_version) == true)
                    {
                        // A later matching container replaces the fields read for an earlier one.
                        Used_Version_Read.Clear();
                        index_char_start = 0;
                        // Walks the mask against the reply position by position: each run of '#'
                        // copies the same positions of the reply into Used_Version_Read, and a
                        // differing literal ends the walk. For mask "V##.#" and reply "V12.3" the
                        // fields are "12" and "3", and reaching the last position marks success.
                        for (int index_char = 0; index_char < Version_Item.version_mask.Length; index_char++)
                        {
                            if (Version_Item.version_mask[index_char] == '#')
                            {
                                index_char_start = index_char;
                                for (; index_char < Version_Item.version_mask.Length && Version_Item.version_mask[index_char] == '#'; index_char++) ;
                                Used_Version_Read.Add(firmware_version.Substring(index_char_start, index_char - index_char_start));
                                // Steps back one so the loop increment lands on the first
                                // character after the run.
                                index_char--;
                            }
                            else if (Version_Item.version_mask[index_char] != firmware_version[index_char])
                            {
                                // Jumps past the end so the success test below cannot fire and the
                                // loop stops.
                                index_char = Version_Item.version_mask.Length + 1;
                            }

                            if (index_char == Version_Item.version_mask.Length - 1)
                            {
                                Product_Pin_Code_IsEnabled = false;
                                Product_Mode_Command_Active = true;
                                check_status = true;
                            }
                        }
                    }
                }
                // Kept for any reply other than ERROR, even one that matched no mask.
                version_text = firmware_version;
            }

            return check_status;
        }

        public String getFirmwareVersionString()
        {
            return version_text;
        }

        /// <summary>
        /// Checks each field from the last mask check against the container's bounds at the same
        /// position, only as many as the shorter of the min and max lists, so a container with
        /// empty lists passes. The first passing container sets Used_Version; if none passes,
        /// command mode is left on the product and false is returned.
        /// </summary>
        public Boolean Version_Analyzer_Check_Version_Compatibility()
        {
            
            foreach (Version_Container Version_Item in Version_List)
            {
                try
                {
                    bool version_is_compatible = true;
                    for (int i = 0; i < Version_Item.versions_min.Count && i < Version_Item.versions_max.Count; i++)
                    {
                        if (Version_Inside_Intervall(Used_Version_Read[i], Version_Item.versions_min[i], Version_Item.versions_max[i]) == false)
                        {
                            version_is_compatible = false;
                            break;
                        }
                    }
                    if (version_is_compatible == true)
                    {
                        Used_Version = Version_Item.compatible_version;
                        return true;
                    }
                }
                catch (FormatException)
                {
                    Envoie_Instruction(command_mode_out);
                    return false;
                }
            }
            Envoie_Instruction(command_mode_out);
            return false;
        }

        /// <summary>
        /// Bounds are inclusive, so "1.5" lies inside "1.2" to "2.0". System.Version needs at least
        /// two dot-separated numbers, so a single field such as "12" throws, and any exception here
        /// gives false.
        /// </summary>
        private bool Version_Inside_Intervall(String version, String version_min, String version_max)
        {
            bool Check_Status = false;
            try
            {
                System.Version Version_actual = new System.Version(version);
                System.Version Version_inf = new System.Version(version_min);
                System.Version Version_sup = new System.Version(version_max);
                if (Version_actual.CompareTo(Version_inf) >= 0 && Version_sup.CompareTo(Version_actual) >= 0)
                {
                    Check_Status = true;
                }
            }
            catch
            {
            }
            return Check_Status;
        }

        public List<string> Parameters_Name_To_IHM(bool Scan_Mode = false)
        {
            // In scan mode the user picks only the port; the other settings come from scanning.
            if (Scan_Mode == true)
            {
                return new List<String>(1) { "PORT_NAME" };
            }
            else
            {
                List<String> Service_name_List = new List<String>();
                // Names come in the dictionary's enumeration order.
                Dictionary<string,Serial_Parameter_Information>.KeyCollection KeyColl = Parameter_Dictionary.Keys;
                Service_name_List.AddRange(KeyColl);
                return Service_name_List;
            }
        }

        public List<string> Values_Parameter_To_IHM(string Parameter_Name)
        {
            if (Parameter_Name == "PORT_NAME")
            {
                // The port names come from the interface itself, not from the dictionary.
                return Communication_Port.Get_Port_Names();
            }
            // Returns the stored list itself, so changes made by the caller also show up here.
            return Parameter_Dictionary[Parameter_Name].Display_Values;
        }

        /// <summary>
        /// Runs on a timer thread.
        /// </summary>
        private void Reach_TimeOut(System.Object StateInfo)
        {
            TimeOut_Flag = true;
            MyTimer_To_Rise_TimeOut_Flag.Change(System.Threading.Timeout.Infinite, 1000);
        }

        public string Parameter_Type_To_IHM(string Parameter_Name)
        {
            return  Parameter_Dictionary[Parameter_Name].Parameter_Type;
        }

        /// <summary>
        /// Returns the firmware form of the default, unlike Default_Value_To_IHM, which maps it to
        /// the display form.
        /// </summary>
        public string Parameter_Value_To_IHM(string Parameter_Name)
        {
            return  Parameter_Dictionary[Parameter_Name].Default_Value;
        }

        public string Parameter_MinValue_To_IHM(string Parameter_Name)
        {
            return  Parameter_Dictionary[Parameter_Name].Min_Value;
        }

        public string Parameter_MaxValue_To_IHM(string Parameter_Name)
        {
            return  Parameter_Dictionary[Parameter_Name].Max_Value;
        }

        public string Parameter_Label_To_IHM(string Parameter_Name)
        {
            return  Parameter_Dictionary[Parameter_Name].Parameter_Label;
        }

        public string Parameter_Description_To_IHM(string Parameter_Name)
        {
            return  Parameter_Dictionary[Parameter_Name].Parameter_Description;
        }

        /// <summary>
        /// Maps the default firmware value to the display value at the same index. With
        /// Firmware_Values "9600","19200", Display_Values "9.6k","19.2k" and default "19200",
        /// IndexOf gives 1 and "19.2k" is returned. A default missing from the list (IndexOf gives
        /// -1) or an unknown name lands in the catch and gives " ".
        /// </summary>
        public string Default_Value_To_IHM(string Parameter_Name)
        {
            if (Parameter_Name == "PORT_NAME")
            {
                return " ";
            }
            try
            {
                return Parameter_Dictionary[Parameter_Name].Display_Values[Parameter_Dictionary[Parameter_Name].Firmware_Values.IndexOf(Parameter_Dictionary[Parameter_Name].Default_Value)];
            }
            catch
            {
                return " ";
            }
        }

        /// <summary>
        /// The code is placed between the command and its ending. Only a confirmation stores it in
        /// Pin_Code_Memory; an error or any other reply returns false.
        /// </summary>
        public Boolean Code_Pin_Acces_Management(String Code_Pin)
        {
            
            String Message_Response = Envoie_Instruction(pin_code_access, false, Code_Pin);
            if (Message_Response == "CONFIRMATION")
            {
                Pin_Code_Memory = Code_Pin;
                return true;
            }
            else if (Message_Response == "ERROR")
            {
                return false;
            }
            return false;
        }
    }
}
