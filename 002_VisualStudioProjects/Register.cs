/*
 * Represents a product register as a Service wrapping one Parameter. It builds AT command text to
 * read or write the register and hands value checking, conversion and display to that parameter.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Business_Layer_ZENMETRO
{
    /// <summary>
    /// Product Register
    /// </summary>
    public class Register : Service
    {        
        /// <summary>
        /// The XML element name picks which Parameter subclass the serializer creates for
        /// Register_Parameter.
        /// </summary>
        [XmlElement("Parametre_Hexadecimal", typeof(Hexadecimal_Parameter))]
        [XmlElement("Parametre_Texte", typeof(Text_Parameter))]
        [XmlElement("Parametre_Liste", typeof(List_Parameter))]
        [XmlElement("Parametre_Entier", typeof(Number_Parameter))]
        public Parameter Register_Parameter { get; set; }
        public bool Writable { get; set; }

        #region Constructor
        public Register()
            : base("Registre")
        { }
        #endregion
        
        #region Public methods
        /// <summary>
        /// Select a message between Reading and Writing order
        /// </summary>
        /// <param name="Message_Type"> READING_REGISTER is a reading order, any other value is a writing order</param>
        /// <returns></returns>
        public override string Message_Construct(string Message_Type)
        {
            string Message_Construct = "";
            // "READING_REGISTER" builds a query of the form "AT" + Name + "?" + Ending. Any other
            // text builds a write.
            switch (Message_Type)
            {
                case "READING_REGISTER":
                    Message_Construct = Message_Construct + "AT" + Name + "?" + Ending;
                    break;
                case "WRITING_REGISTER":
                    // For Name "X" and Current_value "5", this gives "ATX=5" followed by Ending.
                    // The write sends Current_value, not Software_Current_Value.
                    Message_Construct = Message_Construct + "AT" + Name + "=" + Register_Parameter.Current_value + Ending;
                    break;
                default:
                    Message_Construct = Message_Construct + "AT" + Name + "=" + Register_Parameter.Current_value + Ending;
                    break;
            }
            return Message_Construct;
        }
        /// <summary>
        /// Reset parameters
        /// </summary>
        public override void Reset_Parameters()
        {
            Register_Parameter.Reset_Value();
        }
        public override string Software_Current_Value()
        {
            return Register_Parameter.Software_Current_Value();
        }
        public override List<string> Parameter_Current_Value_To_IHM()
        {
            return new List<string>() { Register_Parameter.Display_Current_Value() };
        }
        public override void Parameter_Current_Value_Modify_From_IHM(List<string> Values_List)
        {
            // An empty list is ignored, and only the first value is used.
            if (Values_List.Count != 0)
            {
                // Take the first value
                Register_Parameter.Checking_From_IHM(Values_List[0]);
            }
        }
        public override void Parameter_Current_Value_Modify_From_ZENMETRO(List<string> Values_List)
        {
            if (Values_List.Count != 0)
            {
                // Take the first value
                Register_Parameter.Checking_From_ZENMETRO(Values_List[0]);
                // Can be updated
                IHM_Value_Actualization = false;
            }
        }
        public override List<string> Parameter_Type()
        {
            return new List<string>() { Register_Parameter.Parameter_type };
        }
        public override bool Writable_Property()
        {
            return Writable;
        }
        public override List<string> Parameter_Values()
        {
            return Register_Parameter.Display_Values();
        }
        /// <summary>
        /// Returns the raw stored value. Parameter_Current_Value_To_IHM returns the display form,
        /// and Software_Current_Value returns the parameter's software form.
        /// </summary>
        public override string Product_Current_Value()
        {
            return Register_Parameter.Current_value;
        }
        #endregion
    }
}
