/*
 * Saves and restores a product's register values as an XML configuration file.
 * Check_Configuration_File reads a file into ConfigurationLoaded and reports whether its product
 * name and firmware version match the product. Write_Registers and the two getters then work from
 * that stored state, so a check must come first. Edit_File_Configuration is separate: it writes a
 * new file from the current values of the product's editable services.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace Business_Layer_ZENMETRO
{
    public class ConfigurationManagement
    {
        /// <summary>
        /// Holds the last file read by Check_Configuration_File. It stays null until the first
        /// check, so Write_Registers called before any check throws.
        /// </summary>
        private ConfigurationFile ConfigurationLoaded;

        public ConfigurationManagement()
        {
        }
        
        public bool Check_Configuration_File(ZENMETRO_Management Product_Management, string FilePath)
        {
            // Declared outside the try so the catch can close the stream.
            FileStream File_Opening = null;
            try
            {
                // Open the file
                File_Opening = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
                XmlSerializer Serializer = new XmlSerializer(typeof(ConfigurationFile));
                // With DTD processing prohibited and no resolver, a file that contains a DTD makes
                // the read throw, and the catch returns false.
                XmlReader Reader = XmlReader.Create(File_Opening, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
                // Store values
                ConfigurationLoaded = (ConfigurationFile)Serializer.Deserialize(Reader);
                File_Opening.Close();
                // Check Header match the product
                if ( ConfigurationLoaded.ProductName == Product_Management.Product_Name 
                    && ConfigurationLoaded.FirmwareVersion == Product_Management.Firmware_Version )
                {
                    return true;
                }
                else
                {
                    // On a header mismatch the loaded content stays in ConfigurationLoaded. Only a
                    // failed read replaces it.
                    return false;
                }
            }
            catch 
            {
                // The stream is still null if the FileStream constructor itself threw, for example
                // on a missing file.
                if (File_Opening != null)
                    File_Opening.Close();
                // An empty configuration replaces any earlier load after a failed read.
                ConfigurationLoaded = new ConfigurationFile();
                return false;
            }
        }
        public void Edit_File_Configuration(ZENMETRO_Management Product_Management, string FilePath)
        {
            //Define the Configuration
            ConfigurationFile Configuration_To_File = new ConfigurationFile();
            Configuration_To_File.ProductName = Product_Management.Product_Name;
            Configuration_To_File.FirmwareVersion = Product_Management.Firmware_Version;
            Configuration_To_File.Registers = new List<RegisterConfiguration>();
            // Store the value
            foreach (string register_name in Product_Management.Get_Services_Name())
            {
                // Only services whose first SERVICE_EDITABLE entry converts to true are exported.
                // Text other than true or false throws, which aborts the export.
                if ( Convert.ToBoolean(Product_Management.Service_Select_Informations(register_name,Information_Type.SERVICE_EDITABLE)[0]) )
                {
                    Configuration_To_File.Registers.Add(new RegisterConfiguration() { RegisterName = register_name, RegisterValue = Product_Management.Get_Register_Product_Current_Value(register_name) });
                }
            }
            // Generate file
            using (FileStream File_Opening = new FileStream(FilePath, FileMode.Create))
            {
                // FileMode.Create above truncates any existing file at FilePath before the
                // serializer writes to it.
                XmlSerializer Serializer = new XmlSerializer(typeof(ConfigurationFile));
                Serializer.Serialize(File_Opening, Configuration_To_File);
            }
        }
        public void Write_Registers(ZENMETRO_Management Product_Management)
        {
            foreach (RegisterConfiguration iteration in ConfigurationLoaded.Registers)
            {
                // Each value is stored as if it came from the product, then a SERVICE_SENDING
                // operation is queued for that one register, in file order.
                Product_Management.Set_Service_Current_Value_From_ZENMETRO(iteration.RegisterName, new List<string>() { iteration.RegisterValue });
               
               // Creation of the list to send
                Product_Management.Ask_Operation(Product_Management_Operation.SERVICE_SENDING, new List<string>() { iteration.RegisterName });
            }
        }
        public string Get_Product_Configuration()
        {
            // With nothing loaded, the field access throws and the literal text "null" is
            // returned.
            try
            { return ConfigurationLoaded.ProductName; }
            catch
            { return "null"; }
        }
        public string Get_Firmware_Version()
        {
            try
            { return ConfigurationLoaded.FirmwareVersion; }
            catch
            { return "null"; }
        }
    }
}
