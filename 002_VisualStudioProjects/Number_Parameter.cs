using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Business_Layer_ZENMETRO
{
    /// <summary>
    /// This class manage the values entered by the IHM.
    /// </summary>
    public class Number_Parameter : Parameter
    {
        public Int64 Minimum_Value { get; set; }
        public Int64 Maximum_Value { get; set; }
        public string ZENMETRO_Format { get; set; }

		#region Constructor
        public Number_Parameter()
            : base("Entier")
        { }
		#endregion

		#region IHM methods
        /// <summary>
        /// Checking value from IHM to product
        /// </summary>
        /// <param name="arg"></param>
        public override void Checking_From_IHM(string arg)
        {
            // Both directions share one validation and clamping path.
            Internal_Check_Value(arg);
        }
        /// <summary>
        /// Checking value from product to IHM
        /// </summary>
        /// <param name="arg"></param>
        public override void Checking_From_ZENMETRO(string arg)
        {
            Internal_Check_Value(arg);
        }
        /// <summary>
        /// Display the description
        /// </summary>
        /// <returns></returns>
        public override List<string> Display_Values()
        {
            List<string> Description = new List<string>();
            Description.Add(Minimum_Value.ToString());
            Description.Add(Maximum_Value.ToString());
            return Description;
        }
        /// <summary>
        /// Check the value between the minimum and maximum value
        /// </summary>
        /// <param name="Local_Value"></param>
        private void Internal_Check_Value(string Local_Value)
        {
            Regex Regular = new Regex(Regular_expression);
            if (Regular.IsMatch(Local_Value))
            {
                
                // Bounds are inclusive and values outside them are clamped; with Minimum 0 and
                // Maximum 100, "150" stores Maximum_Value formatted. Regular_expression must admit
                // only integer text within Int64 range, otherwise Convert.ToInt64 throws here.
                if (Convert.ToInt64(Local_Value) >= Maximum_Value)
                {
                    Current_value = Maximum_Value.ToString(ZENMETRO_Format);
                }
                else if (Convert.ToInt64(Local_Value) <= Minimum_Value)
                {
                    Current_value = Minimum_Value.ToString(ZENMETRO_Format);
                }
                else
                {
                    // ZENMETRO_Format sets the text sent to the product; "D3" would turn 7 into
                    // "007".
                    Current_value = Convert.ToInt64(Local_Value).ToString(ZENMETRO_Format);
                }
            }
            else
            {                
                // Non-matching text is not clamped; it resets to Default_value.
                Current_value = Default_value;
            }
        }
		#endregion
    }
}
