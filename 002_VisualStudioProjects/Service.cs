/*
 * Base class for a service description that is saved to and loaded from XML. It holds the message
 * and protocol texts, and its virtual hooks do nothing or return empty values by default, so a
 * subclass overrides only what it supports. The XmlInclude attributes let XmlSerializer write and
 * read Instruction and Register objects through a Service reference.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Business_Layer_ZENMETRO
{
	[XmlInclude(typeof(Instruction))]
	[XmlInclude(typeof(Register))]
    public class Service
    {

        public int Timeout { get; set; }
        public string Acknowledge { get; set; }
        public string Nonacknowledge { get; set; }
        public string Warning_1 { get; set; }
        public string Warning_2 { get; set; }
        public string Description { get; set; }
        public string Label { get; set; }
        public string Group_Name { get; set; }
        public string Name { get; set; }
        public string Ending { get; set; }
        public string Extra_Function { get; set; }
        public string Response_Separator { get; set; }
        /// <summary>
        /// These three properties are not written to XML, so after loading, the parameterless
        /// constructor leaves both flags false and Service_Type null.
        /// </summary>
        [XmlIgnore]
        public bool ZENMETRO_Value_Update { get; set; }
        [XmlIgnore]
        public bool IHM_Value_Actualization { get; set; }
        [XmlIgnore]
        public string Service_Type { get; set; }

        /// <summary>
        /// Constructeur de base (requis par XmlSerializer)
        /// </summary>
        public Service()
        {
        }

        /// <summary>
        /// Constructeur normal
        /// </summary>
        /// <param name="Type">Register / Instruction</param>
        public Service(string Type)
        {
            // Without this call, Service_Type stays null unless it is set later.
            Service_Type = Type;
            ZENMETRO_Value_Update = false;
            IHM_Value_Actualization = false;
        }

        /// <summary>
        /// The base version returns its argument unchanged, for example "X" gives "X".
        /// </summary>
        public virtual string Message_Construct(string Message_Type)
        {
            return Message_Type;
        }

        public virtual void Parameter_Current_Value_Modify_From_IHM(List<string> Values_List)
        { }
        public virtual List<string> Parameter_Current_Value_To_IHM()
        {
            return new List<string>();
        }
        public virtual void Parameter_Current_Value_Modify_From_ZENMETRO(List<string> Values_List)
        { }
        public virtual void Reset_Parameters()
        { }

        public virtual string Software_Current_Value()
        { return ""; }
        public virtual string Product_Current_Value()
        { return ""; }
        public virtual List<string> Parameter_Type()
        {
            // A new empty list is built on each call, so a caller can fill it without changing the
            // service.
            List<string> Result = new List<string>();
            return Result;
        }
        public virtual bool Writable_Property()
        {
            // By default a service is read-only until a subclass overrides this.
            return false;
        }

        public virtual List<string> Parameter_Values()
        {
            return new List<string>();
        }
    }
}
