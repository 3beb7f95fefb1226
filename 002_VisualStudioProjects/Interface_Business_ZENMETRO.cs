using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

namespace Business_Layer_ZENMETRO
{
    /// <summary>
    /// This class manage the Main function of the software part and its output/input.
    /// </summary>
    public class Interface_Business_ZENMETRO
    {
        #region variables

        /// <summary>
        /// Class storing the config of the product currently used
        /// </summary>
        public ZENMETRO_Header ZENMETRO_Initialization;
        /// <summary>
        /// This class contains the services and the methods to manage the product
        /// </summary>
        public ZENMETRO_Management ZENMETRO_Running;

        /// <summary>
        /// This dictionary contains the products that are supported by the driver
        /// key is the name of the product
        /// value is the path to the configuration file
        /// </summary>
        Dictionary<string, string> Available_Product_Dictionary;
        /// <summary>
        /// Name of the selected product for configuration
        /// </summary>
        public string Product_Family_Name
        {
            // Set by Select_Product even when its header load then fails; Load_ZENMETRO_Management
            // builds the configuration file name from it.
            get;
            private set;
        }

        /// <summary>
        /// This variable store the current status
        /// </summary>
        Status_Product_enum Status_Product;
        ConfigurationManagement ZENMETRO_Configuration;

        /// <summary>
        /// Captured before the version checks, so it is available even for a rejected product; null
        /// before that step.
        /// </summary>
        private string firmwareVersion;
	    #endregion

        #region Constructor
        /// <summary>
        /// Requires Options_Class.Product_Description_Folder to be set first; the product list is
        /// read here, once.
        /// </summary>
        public Interface_Business_ZENMETRO()
        {
            // Initialize the dictionary
            Available_Product_Dictionary = new Dictionary<string, string>();
            // Set before the list is read so that a failing read can replace it with
            // HEADER_FILE_LOADING_PROBLEM.
            Status_Product = Status_Product_enum.PRODUCT_LIST_LOADING;
            // Read from the Folder config file and put in the dictionary
            Initialize_List_Product();
            ZENMETRO_Configuration = new ConfigurationManagement();
            
        }
        #endregion

        #region Status functions
        /// <summary>
        /// Get operation status
        /// </summary>
        /// <returns></returns>
        public Status_Product_enum Get_Status()
        {
            // If the class not null get the status
            if (ZENMETRO_Running != null)
            {
                // Once the running object exists, its status overrides the local one and is copied
                // back, which is what Get_String_Status later reads.
                Status_Product = ZENMETRO_Running.Product_Status;
            }
            // Else return the initialisation step
            return Status_Product;
        }
        /// <summary>
        /// Send to the product class the status received
        /// </summary>
        public void Release_Status()
        {
            // The product class is not null send the release to him
            if (ZENMETRO_Running!= null)
            {
                // Does nothing before the running object exists; the local status is left as it
                // is.
                ZENMETRO_Running.Product_Status = Status_Product_enum.PRODUCT_READY;
            }
        }
        /// <summary>
        /// Get the String associate to the Status_Product for getting it's error status
        /// </summary>
        /// <returns></returns>
        public string Get_String_Status()
        {
            // Indexed by the enum's integer value, e.g. PRODUCT_READY (19) gives "Product ready".
            // Uses the copy refreshed by Get_Status, so call that first to see the running
            // product's state.
            return String_Status[(int)Status_Product];
        }
        private List<Status_Product_enum> Initialization_Status = new List<Status_Product_enum>()
        {
             Status_Product_enum.INITIALIZATION,
             Status_Product_enum.INITIALIZATION_FILE_LOADING, 
             Status_Product_enum.MANUAL_SELECTION,
             Status_Product_enum.PIN_CODE_REQUEST,
             Status_Product_enum.PRODUCT_LIST_LOADING,
             Status_Product_enum.FIRWARE_VERSION_READING,
             Status_Product_enum.CONFIGURATION_FILE_LOADING,
             Status_Product_enum.COMMUNICATION_INITIALIZATION,
             Status_Product_enum.AUTOMATIC_SELECTION
        };
        /// <summary>
        /// Order and count must match Status_Product_enum; two entries share the "Initialization"
        /// line.
        /// </summary>
        private string[] String_Status = new string[]
        {
            "Software failure",
            "Initialization file loading problem",
            "Communication interface problem",
            "No product response",
            "Configuration file loading problem",
            "Incompatible product",
            "Busy",
            "Code pin request",
            "Initialization","Product list loading",
            "Initialization file loading",
            "Communication interface initialization",
            "Manual parameters selection",
            "Automatic search parameters",
            "Connection to product",
            "Firmware version reading",
            "Configuration file loading",
            "Warning Status 1",
            "Warning Status 2",
            "Product ready",
            "Invalid parameters coherency",
	        "Incompatible software version"
        };
        #endregion

        #region Operating Method Common
        /// <summary>
        /// Dispose the Running or Inialization class. Return true if the disposing can be done.
        /// </summary>
        /// <param name="Treatment_Before_Dispose"> True if the dispose is done after the treatment or false it not.</param>
        public bool Dispose(bool Treatment_Before_Dispose)
        {
            // True when there is no running object; otherwise the running object's answer decides.
            bool Can_Be_Disposed = true;
            // Dispose the Initialization class
            if (ZENMETRO_Initialization != null)
            {
                // The initialization object gets the opposite flag from the one passed to the
                // running object.
                ZENMETRO_Initialization.Dispose(!Treatment_Before_Dispose);
            }
            // Dispose the running class
            if (ZENMETRO_Running != null)
            {
                Can_Be_Disposed = ZENMETRO_Running.Dispose(Treatment_Before_Dispose);
            }
            // Return the information
            return Can_Be_Disposed;
        }
        /// <summary>
        /// Abort current product operation.
        /// </summary>
        public void Abort_Operation()
        {
            // If the cancelation is not null
            if (ZENMETRO_Running != null)
            {
                ZENMETRO_Running.Cancel_All_Operations();
            }
        }
        /// <summary>
        /// Access to product, if it succeed the connexion and pin code update the ZENMETRO_Running else only stop the selection 
        /// and wait for pin code.
        /// </summary>
        public void Product_Access()
        {
            // if the connexion is a read register
            if (ZENMETRO_Initialization.Connexion_To_Product() && !ZENMETRO_Initialization.Product_Pin_Code_IsEnabled)
            {
                // Finalize_Initialization switches on this status, so it must be set before the
                // call.
                Status_Product = Status_Product_enum.FIRWARE_VERSION_READING;
                // Finalize the connexion during the init state.
                this.Finalize_Initialization();
            }
            // The connexion fail because product pin code is ok.
            else if (ZENMETRO_Initialization.Product_Pin_Code_IsEnabled)
            {
                // Reached with the pin enabled whether the connection attempt succeeded or failed.
                Status_Product = Status_Product_enum.PIN_CODE_REQUEST;
            }
            // The connexion fail because product is not ready
            else
            {
                // The connection failed and no pin is enabled.
                Status_Product = Status_Product_enum.NO_PRODUCT_RESPONSE;
            }
        }
        #endregion
        #region Operating Function: Initialization State
        /// <summary>
        /// List all the routers in the initialized folder.
        /// The tests are done to be sure the products can be used with the helper
        /// </summary>
        private void Initialize_List_Product()
        {
            // The key is the file name with "_Header.xml" removed, e.g. cfg\Foo_Header.xml gives
            // "Foo". The suffix test is case-sensitive. On any exception the dictionary keeps the
            // entries added so far.
            try
            {
                // Retreive all the files in the config folder
                string[] Files_List = Directory.GetFiles(Options_Class.Product_Description_Folder);
                // Iteration in all the router folders
                foreach (string Header_File in Files_List)
                {
                    // Check if the file is a product header
                    if (Header_File.EndsWith("_Header.xml") == true)
                    {
                        // Add the Usine headers
                        Available_Product_Dictionary.Add(Path.GetFileName(Header_File.Substring(0, Header_File.Length - "_Header.xml".Length)), Header_File);
                    }
                }
            }
            catch 
            {
                // Error during the folder analyzing
                Status_Product = Status_Product_enum.HEADER_FILE_LOADING_PROBLEM;
            }
        }
        /// <summary>
        /// Finalize the initialization phase after the pin code or the connexion
        /// </summary>
        public void Finalize_Initialization()
        {
            // Check the firmware is ok then switch the status and call this function
            switch (Status_Product)
            {
                // Load configuration file and send the communication interface to it
                case Status_Product_enum.CONFIGURATION_FILE_LOADING:
                    // Load the principal config file
                    this.Load_ZENMETRO_Management();
                    // Stop on a loading problem
                    if (Status_Product == Status_Product_enum.CONFIGURATION_FILE_LOADING_PROBLEM)
                    {
                        // Leaves the initialization object in place and the status at
                        // CONFIGURATION_FILE_LOADING_PROBLEM, so a further call here does nothing.
                        break;
                    }
                    // Set the communication set on it
                    ZENMETRO_Running.Initialize_Communication_Interface(ZENMETRO_Initialization.Get_Communication_Interface());
                    // Set the pin code if it is here
                    if (ZENMETRO_Initialization.Product_Pin_Code_IsEnabled == true)
                    {
                        // Only copied when the pin is enabled, before the initialization object
                        // that holds it is released.
                        ZENMETRO_Running.Pin_Code_Current_Value = ZENMETRO_Initialization.Pin_Code_Memory;
                    }
                    // Dispose the Initialization object
                    ZENMETRO_Initialization.Dispose(false);
                    // Once this is null, the query methods below answer from ZENMETRO_Running
                    // instead.
                    ZENMETRO_Initialization = null;
                    // Update the status
                    Status_Product = Status_Product_enum.PRODUCT_READY;
                    break;
                // Entry point after connection or pin unlock: a passing mask and compatibility
                // check moves to CONFIGURATION_FILE_LOADING and recurses once into the case above.
                case Status_Product_enum.FIRWARE_VERSION_READING:
                    // Get the firmware version
                    firmwareVersion = ZENMETRO_Initialization.getFirmwareVersionString();
                    // Analyze the firmware result
                    if (ZENMETRO_Initialization.Version_Analyzer_Check_Mask() == true)
                    {
                        // Analyze if the read version is mnatching the compatible version
                        if (ZENMETRO_Initialization.Version_Analyzer_Check_Version_Compatibility() == true)
                        {
                            // Update the status of the solftware
                            Status_Product = Status_Product_enum.CONFIGURATION_FILE_LOADING;
                            // Read the pin code and away.
                            this.Finalize_Initialization();
                        }
                        else
                        {
                            // Product not supported update the flag
                            Status_Product = Status_Product_enum.INCOMPATIBLE_SOFTWARE_VERSION;
                        }
                    }
                    else
                    {
                        // Product not supported update the flag
                        Status_Product = Status_Product_enum.INCOMPATIBLE_PRODUCT;
                    }
                    break;
                // Any other status, including PRODUCT_READY after a finished run, makes this a
                // no-op.
                default:
                    break;
            }

        }

        public string getFirmwareVersion()
        {
            return firmwareVersion;
        }
        /// <summary>
        /// Return a list with all the available routers in the software folders
        /// </summary>
        /// <returns></returns>
        public List<string> List_Product()
        {
            // Returns a copy of the keys, so callers cannot alter the dictionary through it.
            List<string> Product_List = new List<string>();
            // Iteration
            Dictionary<string, string>.KeyCollection Product_Name = Available_Product_Dictionary.Keys;
            // Add to List
            Product_List.AddRange(Product_Name);
            // Return
            return Product_List;
        }
        /// <summary>
        /// Return the parameter list of the selected products
        /// If Scan_Initialization is true the list will contain all the indexes else it will only contains the non null indexes
        /// </summary>
        /// <param name="Scan_Initialization"></param>
        /// <returns></returns>
        public List<string> List_Services(bool Scan_Initialization = false)
        {
            // While the initialization object exists it answers, even if ZENMETRO_Running is also
            // set; Scan_Initialization only affects that branch.
            if (ZENMETRO_Initialization != null)
            { return ZENMETRO_Initialization.Parameters_Name_To_IHM(Scan_Initialization); }
            else if (ZENMETRO_Running != null)
            { return ZENMETRO_Running.Get_Services_Name(); }
            else { return new List<string>(); }
        }
        /// <summary>
        /// Return the parameter values of the selected products or all the parameters if no one are selected 
        /// </summary>
        /// <param name="Service_Name"></param>
        /// <returns></returns>
        public List<string> Service_Values(string Service_Name)
        {
            if (ZENMETRO_Initialization != null)
            { return ZENMETRO_Initialization.Values_Parameter_To_IHM(Service_Name); }
            else if (ZENMETRO_Running != null)
            { return ZENMETRO_Running.Service_Select_Informations(Service_Name,Information_Type.SERVICE_VALUES); }
            else { return new List<string>(); }
        }
        /// <summary>
        /// Return the parameter value of the selected parameter or the Default value
        /// </summary>
        /// <param name="Service_Name"></param>
        /// <returns></returns>
        public string Service_Information(string Service_Name, Service_Information_Type Selected_Information)
        {
            // Each information type is available in one phase or both; unavailable ones return an
            // empty string.
            switch (Selected_Information)
            {
                case Service_Information_Type.DEFAULT_VALUE:
                    // If the hardware is initialized use its information if not the information are not accessible
                    if (ZENMETRO_Initialization != null)
                    { return ZENMETRO_Initialization.Default_Value_To_IHM(Service_Name); }
                    else if (ZENMETRO_Running != null) { return ""; }
                    else { return ""; }
                case Service_Information_Type.DESCRIPTION:
                    if (ZENMETRO_Initialization != null)
                    { return ZENMETRO_Initialization.Parameter_Description_To_IHM(Service_Name); }
                    else if (ZENMETRO_Running != null) { return ZENMETRO_Running.Service_Select_Informations(Service_Name, Information_Type.SERVICE_DESCRIPTION)[0]; }
                    else { return ""; }
                case Service_Information_Type.EDITABLE:
                    if (ZENMETRO_Initialization != null)
                    { return ""; }
                    else if (ZENMETRO_Running != null) { return ZENMETRO_Running.Service_Select_Informations(Service_Name, Information_Type.SERVICE_EDITABLE)[0]; }
                    else { return ""; }
                // GROUP and TYPE come only from the running object; INIT_TYPE, VALUE, MIN_VALUE
                // and MAX_VALUE come only from the initialization object.
                case Service_Information_Type.GROUP:
                    // Impossible to access to description and editable during initialization
                    if (ZENMETRO_Running != null) { return ZENMETRO_Running.Service_Select_Informations(Service_Name, Information_Type.SERVICE_GROUP)[0]; }
                    else { return ""; }
                case Service_Information_Type.LABEL:
                    if (ZENMETRO_Initialization != null)
                    { return ZENMETRO_Initialization.Parameter_Label_To_IHM(Service_Name); }
                    else if (ZENMETRO_Running != null) { return ZENMETRO_Running.Service_Select_Informations(Service_Name, Information_Type.SERVICE_LABEL)[0]; }
                    else { return ""; }
                case Service_Information_Type.TYPE:
                    if (ZENMETRO_Running != null) { return ZENMETRO_Running.Service_Select_Informations(Service_Name, Information_Type.SERVICE_TYPE)[0]; }
                    else { return ""; }
                case Service_Information_Type.INIT_TYPE:
                    if (ZENMETRO_Initialization != null)
                    { return ZENMETRO_Initialization.Parameter_Type_To_IHM(Service_Name); }
                    else { return ""; }
                case Service_Information_Type.VALUE:
                    if (ZENMETRO_Initialization != null)
                    { return ZENMETRO_Initialization.Parameter_Value_To_IHM(Service_Name); }
                    else { return ""; }
                case Service_Information_Type.MIN_VALUE:
                    if (ZENMETRO_Initialization != null)
                    { return ZENMETRO_Initialization.Parameter_MinValue_To_IHM(Service_Name); }
                    else { return ""; }
                case Service_Information_Type.MAX_VALUE:
                    if (ZENMETRO_Initialization != null)
                    { return ZENMETRO_Initialization.Parameter_MaxValue_To_IHM(Service_Name); }
                    else { return ""; }
                default:
                    // Unlisted values return a single space, unlike the empty string of the
                    // unavailable cases above.
                    return " ";
            }
        }

        /// <summary>
        /// Needs ZENMETRO_Initialization, so Select_Product must have succeeded first.
        /// </summary>
        public void Setup_Port_Parameters(List<string> List_Parameters_Value)
        {
            // Setup the port
            bool IsSettings_Changed = false;
            // Check if the list is containing two element -> Port_Name and Port_Speed else let the standard speed
            if (List_Parameters_Value.Count == 2)
            {
                // Exactly two entries mark the settings as changed; any other count passes false,
                // and the list is still forwarded.
                IsSettings_Changed = true;
            }
            // First set the communication interface using the parameters.
            if (ZENMETRO_Initialization.Set_Communication_Interface(List_Parameters_Value, IsSettings_Changed) == false)
            {
                Status_Product = Status_Product_enum.COMMUNICATION_PROBLEM;
            }
            else
            {
                Status_Product = Status_Product_enum.PRODUCT_CONNECTION;
            }
        }

			#endregion
        #region Operating Function: Waiting_Information State
        /// <summary>
        /// Function waiting for the service current value to be up to date and available to IHM
        /// </summary>
        /// <param name="Service_Name"></param>
        private void Waiting_Information_Function(string Service_Name)
        {
            // Waiting the service to be updated
            do { Thread.Sleep(10); } while (ZENMETRO_Running.Get_Service_Current_Value(Service_Name) == false);

        }
        #endregion
        #region Operating Function: ZENMETRO RUNNING 
        /// <summary>
        /// Return all the current characteristic of the Device methods
        /// </summary>
        /// <returns></returns>
        public List<string> Description_Product(Product_Information_Type Information_Type, Serial_Parameter Serial_Parameter_Name = Serial_Parameter.PORT_NAME)
        {
            // If the running class is not null
            if (ZENMETRO_Running != null)
            {
                // Check the mode selected to send the good informations
                switch (Information_Type)
                {
                    // Single values are wrapped in one-element lists so every case returns the
                    // same shape; GROUP_LABEL is returned as the running object gives it.
                    case Product_Information_Type.FIRMWARE_VERSION:
                        return new List<string>() { ZENMETRO_Running.Firmware_Version };
                    case Product_Information_Type.INTERNET_LINK:
                        return new List<string>() { ZENMETRO_Running.Internet_Link_Product };
                    case Product_Information_Type.PRODUCT_NAME:
                        return new List<string>() { ZENMETRO_Running.Product_Name };
                    case Product_Information_Type.PRODUCT_PICTURE:
                        return new List<string>() { ZENMETRO_Running.Product_Picture_Emplacement };
                    case Product_Information_Type.GROUP_LABEL:
                        return ZENMETRO_Running.Group_Names;
                    case Product_Information_Type.PRODUCT_CATEGORY:
                        return new List<string>() { ZENMETRO_Running.Product_Category };
                    case Product_Information_Type.COMMUNICATION_INFORMATION:
                        return new List<string>() { ZENMETRO_Running.Communication_Current_Value(Serial_Parameter_Name) };
                    case Product_Information_Type.REGISTERS_UNSAVED:
                        return new List<string>() { ZENMETRO_Running.Register_Not_Save.ToString() };
                    case Product_Information_Type.OPERATION_TO_DO_COUNTER:
                        return new List<string>() { ZENMETRO_Running.Get_Operation_To_Do_Count() };
                    default:
                        // Unknown selectors, like the missing-running-object case below, give a
                        // list holding one empty string rather than an empty list.
                        return new List<string>() { "" };
                }
            }
            // The running is empty so we return an empty string
            else { return new List<string>() { "" }; }
        }
        /// <summary>
        /// Method allowing the user to disable the code pin .
        /// This method is a try method so the wrong code pin entered can not locked the acces to product.
        /// </summary>
        /// <param name="Pin_Code"> The pin code to disable </param>
        /// <returns>return true is the pin code is disabled
        ///         return false if the pin code is wrong.</returns>
        public bool Disable_Code_Pin(string Pin_Code)
        {
            //The init class must be not null
            if (ZENMETRO_Initialization != null)
            {
                //If the pin code send to ZENMETRO is correct
                if (ZENMETRO_Initialization.Code_Pin_Acces_Management(Pin_Code) == true)
                {
                    // Update the status
                    Status_Product = Status_Product_enum.FIRWARE_VERSION_READING;
                    // Nothing here continues the sequence; Finalize_Initialization picks it up
                    // from this status.
                    return true;
                }
                else
                {
                    // A wrong pin only returns false; the status is left unchanged.
                    return false;
                }
            }
            else
            {
                //The pin parameter received doesn't match the pin code
                return false;
            }
        }
        /// <summary>
        /// Create a thread for the service operation and wait the operation to be done
        /// </summary>
        /// <param name="Service_Name"></param>
        /// <returns></returns>
        public List<string> Read_Service_Value(string Service_Name)
        {
            // Store the order to do
            ZENMETRO_Running.Ask_Operation(Product_Management_Operation.SERVICE_READING_ORDER, new List<string>() { Service_Name });
            // Wait the value to be returned
            Waiting_Information_Function(Service_Name);
            // Return the value
            return ZENMETRO_Running.Message_To_IHM;
        }
        /// <summary>
        /// Ask the modification of the service values
        /// </summary>
        /// <param name="Service_Name"></param>
        /// <param name="New_Values"></param>
        public void Setup_Service_Value(string Service_Name, List<string> New_Values)
        {
            // If the class is not null
            if (ZENMETRO_Running != null)
            {
                // Service name in first position followed by the values
                List<string> Modification_Args = new List<string>() { Service_Name };
                // Service name first, then the values, e.g. ("Baud", "9600") for one new value.
                Modification_Args.AddRange(New_Values);
                ZENMETRO_Running.Ask_Operation(Product_Management_Operation.SERVICE_VALUES_MODIFICATION, Modification_Args);
            }
        }
        /// <summary>
        /// Returns the read register's actualization attribute.
        /// </summary>
        /// <param name="Service_Name"></param>
        /// <returns></returns>
        public bool Get_Register_Actualization_Status(string Service_Name)
        {
           return ZENMETRO_Running.Get_Register_Actualization_Status(Service_Name);
        }
        /// <summary>
        /// Read the value of a register
        /// </summary>
        /// <param name="Register_Name"></param>
        public string Read_Register_Value(string Register_Name)
        {
            // Return the Display values for the register
            return ZENMETRO_Running.Get_Register_IHM_Current_Value(Register_Name)[0];
        }
        /// <summary>
        /// Return true if the register is supported by the used product
        /// </summary>
        /// <param name="Register_Name"></param>
        /// <returns></returns>
        public bool Is_Register_Supported(string Register_Name)
        {
            // Support means the name is a key of the running product's service dictionary; names
            // from the initialization phase are not consulted.
            return ZENMETRO_Running.Service_Dictionary.ContainsKey(Register_Name);
        }
	 	/// <summary>
        /// Get the string send by the router
        /// </summary>
        /// <returns></returns>
        public string Receive_Data()
        {
            // Get the data
            ZENMETRO_Running.Ask_Operation(Product_Management_Operation.DATA_READING_ON_COMMUNICATION, new List<string>());
            // Wait for the Data to be ready to send
            while (ZENMETRO_Running.Data_Ready == false) { Thread.Sleep(10); }
            // Read and Return the result
            return ZENMETRO_Running.Data_Reading_On_Communication_Interface();
        }
        /// <summary>
        /// Send a message
        /// </summary>
        /// <param name="data"></param>
        public void Send_Data(string data)
        {
            // If the class is not null
            if (ZENMETRO_Running!=null)
            {
                // Ignored silently when no running object exists.
                ZENMETRO_Running.Ask_Operation(Product_Management_Operation.DATA_WRITING_ON_COMMUNICATION, new List<string>() { data });
            }
        }
        /// <summary>
        /// Return the parameters of the selected product
        /// </summary>
        /// <param name="Product_Name"></param>
        /// <returns></returns>
        public ZENMETRO_Header Display_Parameters(string Product_Name)
        {
            // Loads a fresh header for inspection without changing the selected product; an
            // unknown name or unreadable file returns null.
            try
            {
                    // Load the configuration file
                using (FileStream File_Opening = new FileStream(Available_Product_Dictionary[Product_Name], FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer Serializer = new XmlSerializer(typeof(ZENMETRO_Header));

                    ZENMETRO_Header Product_Parameters = (ZENMETRO_Header)Serializer.Deserialize(File_Opening);
                    return Product_Parameters;
                }
            }
            catch (Exception)
            {
                return null; 
            }
        }
        /// <summary>
        /// Select the desired product.
        /// </summary>
        /// <param name="Product_Name"></param>
        public void Select_Product(string Product_Name)
        {
            // Replaces ZENMETRO_Initialization with the product's header; on an unknown name or
            // bad file the status becomes HEADER_FILE_LOADING_PROBLEM and the previous header
            // object is kept.
            try
            {
                // Define the product name
                Product_Family_Name = Product_Name;
                // Load the configuration file
                using (FileStream File_Opening = new FileStream(Available_Product_Dictionary[Product_Name], FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer Serializer = new XmlSerializer(typeof(ZENMETRO_Header));

                    ZENMETRO_Initialization = (ZENMETRO_Header)Serializer.Deserialize(File_Opening);
                }

                // Update status to communication state
                Status_Product = Status_Product_enum.COMMUNICATION_INITIALIZATION;
            }
            catch { Status_Product = Status_Product_enum.HEADER_FILE_LOADING_PROBLEM; }
        }

        public void Load_ZENMETRO_Management()
        {
            // The file name is family, underscore, used version, e.g. Foo and 1.2 give Foo_1.2.xml
            // in the product description folder.
            string Version_Product_Config_File_Name = Path.Combine(Options_Class.Product_Description_Folder, Product_Family_Name + "_" + ZENMETRO_Initialization.Used_Version + ".xml");
            //Check if the configuration file application setting exist.
            if (File.Exists(Version_Product_Config_File_Name))
            {
                try
                {
                    //Load all the configurations file setting
                    using (FileStream File_Opening = new FileStream(Version_Product_Config_File_Name, FileMode.Open, FileAccess.Read))
                    {
                        XmlSerializer Serializer = new XmlSerializer(typeof(ZENMETRO_Management));

                        // Assigned only after a full deserialization, so a failed load leaves the
                        // previous value of ZENMETRO_Running.
                        ZENMETRO_Running = (ZENMETRO_Management)Serializer.Deserialize(File_Opening);
                    }
                }
                catch
                {
                    //Error on loading the configuration file
                    Status_Product = Status_Product_enum.CONFIGURATION_FILE_LOADING_PROBLEM;
                }
            }
            else
            {
                //Error on accessing the configuration file
                Status_Product = Status_Product_enum.CONFIGURATION_FILE_LOADING_PROBLEM;
            }
        }


        /// <summary>
        /// Call a global operation
        /// </summary>
        /// <param name="Operation_Name"></param>
        public void Global_Function_Management(Product_Global_Operation Operation_Name)
        {
            switch (Operation_Name)
            {
                // Both register operations send a single service whose key the running product
                // supplies.
                case Product_Global_Operation.RESTORE_DEFAULT_REGISTER:
                    // Store registers in memory
                    ZENMETRO_Running.Ask_Operation(Product_Management_Operation.SERVICE_SENDING, new List<string>() { ZENMETRO_Running.Registers_Reset_Service_Key });
                    break;
                case Product_Global_Operation.SAVE_REGISTERS:
                    // Store registers in memory
                    ZENMETRO_Running.Ask_Operation(Product_Management_Operation.SERVICE_SENDING, new List<string>() { ZENMETRO_Running.Registers_Saving_Service_Key });
                    break;
                case Product_Global_Operation.MODE_COMMAND_OUT:
                    // Quit command mode to data mode
                    ZENMETRO_Running.Ask_Operation(Product_Management_Operation.MODE_COMMAND_OUT, new List<string>());
                    break;
                case Product_Global_Operation.GLOBAL_REGISTERS_READING:
                    // Do a global reading
                    ZENMETRO_Running.Ask_Operation(Product_Management_Operation.GLOBAL_READING_REGISTERS, new List<string>());
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Only CHECK_FILE, PRODUCT_NAME and FIMRWARE_VERSION return data; export and import return
        /// an empty string. FilePath is used only by CHECK_FILE and EXPORT_REGISTERS, and
        /// IMPORT_REGISTERS applies what the last CHECK_FILE loaded.
        /// </summary>
        public string Configuration_Management_Operation(Configuration_Operation Selected_Operation, string FilePath="")
        {
            switch (Selected_Operation)
            {
                case Configuration_Operation.CHECK_FILE:
                    return ZENMETRO_Configuration.Check_Configuration_File(ZENMETRO_Running, FilePath).ToString();
                case Configuration_Operation.EXPORT_REGISTERS:
                    ZENMETRO_Configuration.Edit_File_Configuration(ZENMETRO_Running, FilePath);
                    break;
                case Configuration_Operation.IMPORT_REGISTERS:
                    ZENMETRO_Configuration.Write_Registers(ZENMETRO_Running);
                    break;
                case Configuration_Operation.PRODUCT_NAME:
                    return ZENMETRO_Configuration.Get_Product_Configuration();
                case Configuration_Operation.FIMRWARE_VERSION:
                    return ZENMETRO_Configuration.Get_Firmware_Version();
            }
            return "";
        }
        /// <summary>
        /// Call a Bluetooth operation with
        /// </summary>
        /// <param name="Operation_Name"></param>
        public List<string> Bluetooth_Function_Management(Bluetooth_Operation Operation_Name, List<string> Args)
        {
            // Stays empty for an unknown operation, which is then queued as DEFAULT_OPERATION with
            // an empty key.
            string Service_Key = "";
            List<string> Modified_Args = new List<string>();
            // select the service key
            Product_Management_Operation Operation_Type;
            switch (Operation_Name)
            {
                // Only CONNECT_REMOTE stores Args as the service value; every operation also
                // receives them after the key.
                case Bluetooth_Operation.CONNECT_REMOTE:
                    // Find the service key
                    Service_Key = ZENMETRO_Running.Connect_To_Bluetooth_Device_Service_Key;
                    // Set value
                    ZENMETRO_Running.Set_Service_Current_Value_From_IHM(Service_Key, Args);
                    // Send Connect Service
                    Operation_Type = Product_Management_Operation.SERVICE_SENDING;
                    break;
                case Bluetooth_Operation.DISCONNECT_BLUETOOTH:
                    // Find the service key
                    Service_Key = ZENMETRO_Running.Disconnect_Bluetooth_Service_Key;
                    // Send Disconnection Service
                    Operation_Type = Product_Management_Operation.SERVICE_SENDING;
                    break;
                // The local address is the only read; the other operations are sends.
                case Bluetooth_Operation.LOCAL_BLUETOOTH_ADDRESS:
                    // Find the service key
                    Service_Key = ZENMETRO_Running.Local_Address_Service_Key;
                    // Send Reading service
                    Operation_Type = Product_Management_Operation.SERVICE_READING_ORDER;
                    break;
                case Bluetooth_Operation.SCAN_PERIPHERIC:
                    // Find the service key
                    Service_Key = ZENMETRO_Running.Bluetooth_Scan_Service_Key;
                    // Send Writing Service
                    Operation_Type = Product_Management_Operation.SERVICE_SENDING;
                    break;
                case Bluetooth_Operation.STATUS_CONNECTION:
                    // Find the service key
                    Service_Key = ZENMETRO_Running.Bluetooth_Status_Connexion_Service_Key;
                    // Send service returning the value connected to the peripheric
                    Operation_Type = Product_Management_Operation.SERVICE_SENDING;
                    break;
                default:
                    Operation_Type = Product_Management_Operation.DEFAULT_OPERATION;
                    break;
            }
            // Add the SK in first position
            Modified_Args.Add(Service_Key);
            // Key first, then Args unchanged; Args must not be null or AddRange throws.
            Modified_Args.AddRange(Args);
            // The call then blocks, polling every 10 ms until the service value is reported
            // current, with no timeout.
            ZENMETRO_Running.Ask_Operation(Operation_Type,Modified_Args);
            // Waiting function for to the return
            Waiting_Information_Function(Service_Key);
            // Return
            return ZENMETRO_Running.Message_To_IHM;
        }
        #endregion

    }
}
