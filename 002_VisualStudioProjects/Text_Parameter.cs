using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Business_Layer_ZENMETRO
{
    /// <summary>
    /// This class manage format based on regular expression
    /// </summary>
    public class Text_Parameter : Parameter
    {
        public int Max_Length { get; set; }
        
		#region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public Text_Parameter()
        : base("Texte")
        {}
		#endregion
		#region IHM methods
        /// <summary>
        /// Checking value from IHM to product
        /// </summary>
        /// <param name="arg"></param>
        public override void Checking_From_IHM(string arg)
        {
            // A null or empty pattern both mean the value is stored unfiltered.
            if (Regular_expression!="" && Regular_expression!=null)
            {
                Regex Checking_Regex = new Regex(Regular_expression);
                // Each match is replaced by "0", not removed, so length is kept: pattern "[^0-9]"
                // turns "a1b" into "010". Max_Length is not enforced here.
                Current_value = Checking_Regex.Replace(arg, "0");
            }
            else
            {
                Current_value = arg;
            }
        }
        /// <summary>
        /// Checking value from product to IHM
        /// </summary>
        /// <param name="arg"></param>
        public override void Checking_From_ZENMETRO(string arg)
        {
            // Values coming from the product are stored without any check.
            Current_value = arg;
        }
        /// <summary>
        /// Display the description
        /// </summary>
        /// <returns></returns>
        public override List<string> Display_Values()
        {
            List<string> Description = new List<string>();
            // Max_Length is always the first item; the pattern follows only when set, so the list
            // holds one or two items.
            Description.Add(Max_Length.ToString());
            if (Regular_expression != "" && Regular_expression != null)
            {
                Description.Add(Regular_expression);
            }
            
            return Description;
        }
        /// <summary>
        /// Return the current value
        /// </summary>
        /// <returns></returns>
        public override string Display_Current_Value()
        {
            return Current_value;
        }
#endregion
    }
}
