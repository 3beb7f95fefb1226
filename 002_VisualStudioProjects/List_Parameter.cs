using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Business_Layer_ZENMETRO
{
    /// <summary>
    /// This class manage the values from the list
    /// </summary>
    public class List_Parameter : Parameter
    {
        /// <summary>
        /// This list contain the parameter to be sent to the IHM for the combobox.
        /// </summary>
        [XmlArray("Product_Value_List")]
        [XmlArrayItem("Product_Value")]
        public List<string> Product_Parameters_List { get; set; }
        /// <summary>
        /// This List contain the writing values to send to the product to set. The index of this list must fit the Product_Parameters_List
        /// </summary>
        [XmlArray("Software_Value_List")]
        [XmlArrayItem("Software_Value")]
        public List<string> Software_Parameters_List { get; set; }
        /// <summary>
        /// This value contain the display value in the list.The index of this list must fit the Product_Parameters_List
        /// </summary>
        [XmlArrayItem("Display_Value")]
        [XmlArray("Display_Value_List")]
        public List<string> Display_Parameters_List { get; set; }

		#region Constructor
        /// <summary>
        /// The three lists are matched by index: entry i of Product, Software and Display describes
        /// the same choice.
        /// </summary>
        public List_Parameter()
            : base("Liste")
        {
        }
		#endregion
		#region IHM methods
        /// <summary>
        /// Checking value from IHM to product
        /// </summary>
        /// <param name="arg"></param>
        public override void Checking_From_IHM(string arg)
        {
            // arg is the combobox index from the IHM. Non-numeric text, an Int16 overflow or an
            // out-of-range index all land in the catch and restore Default_value.
            try
            { Current_value = Product_Parameters_List[Convert.ToInt16(arg)]; }
            catch
            { Current_value = Default_value; }
        }
        /// <summary>
        /// Checking value from product to IHM
        /// </summary>
        /// <param name="arg"></param>
        public override void Checking_From_ZENMETRO(string arg)
        {
            // IndexOf returns -1 for an unknown value, so the indexer throws and Default_value is
            // used. Only values listed in Product_Parameters_List are kept. Software_Current_Value
            // and Display_Current_Value look up Current_value in that list again.
            try
            { Current_value = Product_Parameters_List[Product_Parameters_List.IndexOf(arg)]; }
            catch
            { Current_value = Default_value; }
        }
        /// <summary>
        /// Select the product value in the list and send it to software
        /// </summary>
        /// <returns></returns>
        public override string Software_Current_Value()
        {
           // Search in the Parameter List the current value and select the same index in the Software List to send it to the product
            return Software_Parameters_List[Product_Parameters_List.IndexOf(Current_value)];
        }
        /// <summary>
        /// Return the description values
        /// </summary>
        /// <returns></returns>
        public override List<string> Display_Values()
        {
            // Send the display List to the IHM
            return Display_Parameters_List;
        }
        /// <summary>
        /// Return the value to the IHM
        /// </summary>
        /// <returns></returns>
        public override string Display_Current_Value()
        {
           // Return the index of the current value 
            return Product_Parameters_List.IndexOf(Current_value).ToString();
        }
#endregion
    }
}
