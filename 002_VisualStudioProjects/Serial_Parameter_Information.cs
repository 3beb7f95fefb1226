/*
 * Describes one serial-port setting read from a product description file. Firmware_Values and
 * Display_Values are parallel lists: the index a user picks in the display list selects the
 * firmware value at the same index, which ZENMETRO_Header relies on.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Business_Layer_ZENMETRO
{
    public class Serial_Parameter_Information
    {
        public string Parameter_Type;
        public string Parameter_Label;
        [XmlArrayItem("Value"), XmlArray("Values_List")]
        public List<string> Firmware_Values;
        [XmlArrayItem("Display_Value"), XmlArray("Display_Values_List")]
        public List<string> Display_Values;
        public string Parameter_Description;
        public string Default_Value;
        public string Min_Value;
        public string Max_Value;

        /// <summary>
        /// These defaults describe a list-type setting with empty lists and zero bounds.
        /// </summary>
        private Serial_Parameter_Information()
        {
            Parameter_Type = "Liste";
            Parameter_Label = "";
            Firmware_Values = new List<string>();
            Display_Values = new List<string>();
            Parameter_Description = "";
            Default_Value = "";
            Min_Value = "0";
            Max_Value = "0";
        }
    }
}
