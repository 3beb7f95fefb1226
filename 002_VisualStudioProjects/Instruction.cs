/*
 * A service whose message is a command name followed by parameter values. Values arrive from the
 * UI by position, each parameter checks its own value, and Message_Construct turns the current
 * values into the text sent to the product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Business_Layer_ZENMETRO
{
    public class Instruction : Service
    {
        /// <summary>
        /// Each concrete parameter class is tied to its own element name, so the serializer can
        /// read a mixed list back into the right types.
        /// </summary>
        [XmlArrayItem("Parametre_Entier", typeof(Number_Parameter)), XmlArrayItem("Parametre_Liste", typeof(List_Parameter)), XmlArrayItem("Parametre_Hexadecimal", typeof(Hexadecimal_Parameter)), XmlArrayItem("Parametre_Texte", typeof(Text_Parameter)), XmlArray("Liste_Parametres")]
        public List<Parameter> Parameters_List { get; set; }
        public string Parameter_Separator { get; set; }

        public Instruction()
            :base("Instruction")
        {
            ZENMETRO_Value_Update = true;
        }

        /// <summary>
        /// Builds Name, a space, the values joined by Parameter_Separator, then Ending: Name "SET",
        /// values 5 and 7, separator "," and Ending "\r" give "SET 5,7\r". With no parameters the
        /// result is Name plus Ending, with no space.
        /// </summary>
        public override string Message_Construct(String Message_Type)
        {
            /// Sets the name of the command first
            String Message_To_Send = "";
            /// Name composing
            Message_To_Send += Name;

            if (Parameters_List.Count != 0)
            {
                Message_To_Send += " " + Parameters_List[0].Current_value.ToString();
                for (int i = 1; i < Parameters_List.Count; i++)
                {
                    Message_To_Send += Parameter_Separator + Parameters_List[i].Current_value.ToString();
                }
            }
            Message_To_Send += Ending;
            return Message_To_Send;
        }

        /// <summary>
        /// Matched by position: the first value goes to the first parameter. More values than
        /// parameters throws ArgumentOutOfRangeException, and parameters left without a value keep
        /// their current one.
        /// </summary>
        public override void Parameter_Current_Value_Modify_From_IHM(List<string> Values_List)
        {
            int index = 0;
            /// Changes all values from the parameters list
            foreach (string IHM_value in Values_List)
            {
                Parameters_List[index].Checking_From_IHM(IHM_value);
                index++;
            }
        }

        public override void Reset_Parameters()
        {
            foreach (Parameter Param in Parameters_List)
            {
                Param.Reset_Value();
            }
        }
    }
}
