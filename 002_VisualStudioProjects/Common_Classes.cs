/*
 * Shared enums and plain data holders for the business layer, plus static folder settings.
 * Instruction_Description and Version_Container are filled from product XML and used by
 * ZENMETRO_Header: the first describes one request/reply exchange, the second a firmware-version
 * mask with paired lower and upper bounds. ConfigurationFile and RegisterConfiguration give the
 * XML shape of a register import/export file. Options_Class keeps folder paths in static
 * properties, so every instance sees the same values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Business_Layer_ZENMETRO
{
    public enum Product_Information_Type
    {
        PRODUCT_NAME,
        FIRMWARE_VERSION,
        INTERNET_LINK,
        PRODUCT_PICTURE,
        GROUP_LABEL,
        PRODUCT_CATEGORY,
        COMMUNICATION_INFORMATION,
        REGISTERS_UNSAVED,
        OPERATION_TO_DO_COUNTER,
    };

    /// <summary>
    /// Numbering starts at 1, so the default value 0 of this enum matches no named member.
    /// </summary>
    public enum Product_Management_Operation
    {
        SERVICE_SENDING = 1,
        SERVICE_VALUES_MODIFICATION,
        DATA_WRITING_ON_COMMUNICATION,
        SERVICE_READING_ORDER,
        DATA_READING_ON_COMMUNICATION,
        MODE_COMMAND_OUT,
        GLOBAL_READING_REGISTERS,
        ABORT_OPERATIONS,
        DEFAULT_OPERATION,
    };
     
    public enum Information_Type
    {
        SERVICE_TYPE,
        SERVICE_LABEL,
        SERVICE_DESCRIPTION,
        SERVICE_VALUES,
        SERVICE_GROUP,
        SERVICE_EDITABLE,
    }

    public enum Service_Information_Type
    {
        DEFAULT_VALUE,
        VALUE,
        MIN_VALUE,
        MAX_VALUE,
        EDITABLE,
        GROUP,
        TYPE,
        INIT_TYPE,
        LABEL,
        DESCRIPTION,
    }

    public enum Status_Product_enum
    {
        SOFTWARE_PROBLEM,
        HEADER_FILE_LOADING_PROBLEM,
        COMMUNICATION_PROBLEM,
        NO_PRODUCT_RESPONSE,
        CONFIGURATION_FILE_LOADING_PROBLEM,
        INCOMPATIBLE_PRODUCT,
        BUSY,
        PIN_CODE_REQUEST,
        INITIALIZATION,
        PRODUCT_LIST_LOADING,
        INITIALIZATION_FILE_LOADING,
        COMMUNICATION_INITIALIZATION,
        MANUAL_SELECTION,
        AUTOMATIC_SELECTION,
        PRODUCT_CONNECTION,
        FIRWARE_VERSION_READING,
        CONFIGURATION_FILE_LOADING,
        WARNING_STATE_1,
        WARNING_STATE_2,
        PRODUCT_READY,
        INVALID_PARAMETERS_COHERENCY,
        INCOMPATIBLE_SOFTWARE_VERSION,
    };

    public enum Product_Global_Operation
    {
        SAVE_REGISTERS,
        RESTORE_DEFAULT_REGISTER,
        MODE_COMMAND_OUT,
        GLOBAL_REGISTERS_READING,
    }

    public enum Configuration_Operation
    {
        CHECK_FILE,
        IMPORT_REGISTERS,
        EXPORT_REGISTERS,
        PRODUCT_NAME,
        FIMRWARE_VERSION,
    }

    /// <summary>
    /// ZENMETRO_Header looks its serial settings up by string keys spelled like these names
    /// ("PORT_NAME", "BAUDRATE", "PARITY", "DATA_BITS", "STOP_BITS") rather than through this enum.
    /// </summary>
    public enum Serial_Parameter
    {
        PORT_NAME,
        BAUDRATE,
        PARITY,
        STOP_BITS,
        DATA_BITS,
        HANDSHAKE,
        OUT_BUFFER_EMPTY
    }
    
    public enum Bluetooth_Operation
    {
        LOCAL_BLUETOOTH_ADDRESS,
        DISCONNECT_BLUETOOTH,
        CONNECT_REMOTE,
        SCAN_PERIPHERIC,
        STATUS_CONNECTION
    }

    /// <summary>
    /// One request/reply exchange: ZENMETRO_Header writes string_command, an optional parameter and
    /// ending_command, waits, then compares the whole reply with confirmation and error.
    /// </summary>
    public struct Instruction_Description
    {
        public string string_command;
        /// <summary>
        /// In milliseconds; it is the reply window, and it is also slept before sending when the
        /// instruction enters command mode.
        /// </summary>
        public int delay;
        public string confirmation;
        public string error;
        public string ending_command;
    };

    /// <summary>
    /// One supported firmware family: version_mask marks with '#' the characters that form each
    /// version field, versions_min[i] and versions_max[i] bound field i, and compatible_version is
    /// what ZENMETRO_Header reports when all bounds hold.
    /// </summary>
    public struct Version_Container
    {
        [XmlArrayItem("version"), XmlArray("supported_version_list_min")]
        public List<string> versions_min;
        [XmlArray("supported_version_list_max"), XmlArrayItem("version")]
        public List<string> versions_max;
        public String compatible_version;
        public String version_mask;
    }

    public struct RegisterConfiguration
    {
        public string RegisterName;
        public string RegisterValue;
    }

    /// <summary>
    /// Root of a register file: ProductName and FirmwareVersion identify the product, and Registers
    /// holds name/value pairs written as RegisterItem elements inside RegisterList.
    /// </summary>
    public struct ConfigurationFile
    {
        public string ProductName;
        public string FirmwareVersion;
        [XmlArrayItem("RegisterItem"), XmlArray("RegisterList")]
        public List<RegisterConfiguration> Registers;
    }

    /// <summary>
    /// Pairs an operation with its text arguments; being internal, it is only visible inside this
    /// assembly.
    /// </summary>
    internal struct Operation_Description
    {
        public Product_Management_Operation Operation_Type;
        public List<string> Operation_Arguments;
    }

    public partial class Options_Class
    {
        /// <summary>
        /// Static with a private setter, so it changes only through the Set_ methods below, and a
        /// call on any instance updates the value every instance reads.
        /// </summary>
        public static String Configuration_Folder { get; private set; }
        public static String Picture_Library_Folder { get; private set; }
        /// <summary>
        /// Unlike the other folders, this one also has a public static setter, so it can be changed
        /// without an instance.
        /// </summary>
        public static String Data_File_Folder { get; set; }

        public Options_Class()
        {
        }

        public void Set_Configuration_Folder(String ConfigurationFolder)
        {
            Configuration_Folder = ConfigurationFolder;
        }

        public void Set_Picture_Library_Folder(String PictureLibraryFolder)
        {
            Picture_Library_Folder = PictureLibraryFolder;
        }

        public void Set_Product_Description_Folder(String ProductDescriptionFolder)
        {
            Product_Description_Folder = ProductDescriptionFolder;
        }

        public void Set_Data_File_Folder(String DataFileFolder)
        {
            Data_File_Folder = DataFileFolder;
        }        
    }
}
