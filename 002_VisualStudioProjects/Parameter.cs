using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Business_Layer_ZENMETRO
{
    /// <summary>
    /// XmlSerializer needs these to write or read a derived parameter held through a Parameter
    /// reference.
    /// </summary>
    [XmlInclude(typeof(Text_Parameter))]
    [XmlInclude(typeof(Number_Parameter))]
    [XmlInclude(typeof(Hexadecimal_Parameter))]
    [XmlInclude(typeof(List_Parameter))]
    public class Parameter
    {
        private String _Default_value;
        [XmlIgnore]
        public String Current_value { get; set; }
        [XmlIgnore]
        public String Parameter_type { get; set; }
        public String Default_value 
        { 
            get
            {
                return _Default_value;
            }
            set
            {
                _Default_value = value;
                // Setting the default also overwrites the current value, so this also restores it
                // after deserialization, where Current_value itself is not read.
                Current_value = _Default_value;
            } 
        }

        public String Regular_expression { get; set; }

        /// <summary>
        /// XmlSerializer needs this constructor. A call with no arguments binds here rather than to
        /// the optional-argument one, so Parameter_type stays null.
        /// </summary>
        public Parameter()
        {
        }

        /// <param name="Parameter_Type">This element just exist for the polymorphism mode</param>
        public Parameter(String Parameter_Type = "")
        {
            Parameter_type = Parameter_Type;
        }

        /// <summary>
        /// This function should check the validity of the new data 
        /// Find a way to return the error if it is not conform (exception of anything)
        /// </summary>
        /// <param name="New_Current_Value">New value to check before modify the current value</param>
        public virtual void Checking_From_IHM(String New_Current_Value) { }

        /// <summary>
        /// This function should check the validity of the new data 
        /// Find a way to return the error if it is not conform (exception of anything)
        /// </summary>
        /// <param name="New_Current_Value">New value to check before modify the current value</param>
        public virtual void Checking_From_ZENMETRO(String New_Current_Value) { }

        /// <summary>
        /// This function is to display the value present in the ZENMETRO
        /// Elle need to be override to be specific to each kind of register
        /// </summary>
        /// <returns></returns>
        public virtual String Display_Current_Value()
        {
            // Only an empty string becomes "0"; a null current value is returned as null.
            if (Current_value == "")
            {
                return "0";
            }
            else
            {
                return Current_value;
            }
        }

        public virtual String Software_Current_Value()
        {
            
            return Current_value;
        }

        public void Reset_Value()
        {
            Current_value = Default_value;
        }

        /// <summary>
        /// Return all of the possible values to Display
        /// </summary>
        /// <returns> List<String> : To handle multiple registers</returns>
        public virtual List<String> Display_Values()
        {
            // The base type has no values to offer, so the list is empty.
            return new List<string>();
        }
    }
}
