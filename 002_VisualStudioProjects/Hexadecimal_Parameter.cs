/*
 * Handles hexadecimal values of a fixed digit count. Input from the IHM is checked against
 * Regular_expression, parsed as hex and rewritten in uppercase, zero-padded to Digit_Number
 * digits. Values from the product are stored unchanged. The display converts the stored hex back
 * to decimal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Business_Layer_ZENMETRO
{
    /// <summary>
    /// Hexadecimal parameter
    /// </summary>
    public class Hexadecimal_Parameter : Parameter
    {
        /// <summary>
        /// Sets both the zero padding of stored values and the maximum reported by Display_Values.
        /// </summary>
        public Int16 Digit_Number { get; set; }

        #region Constructor
        public Hexadecimal_Parameter() : base("Hexadecimal") { }
        #endregion
        #region IHM methods
        /// <summary>
        /// Checking value from IHM to product
        /// </summary>
        /// <param name="arg"></param>
        public override void Checking_From_IHM(string arg)
        {
            Regex Checking_Regex = new Regex(Regular_expression);
            // An empty or non-matching input falls back to Default_value.
            if ((Checking_Regex.IsMatch(arg)==false)||arg=="")
            {
                Current_value = Default_value;
            }
            else
            {
                // More than 16 hex digits throws OverflowException, which this method does not
                // catch.
                Int64 Conversion = Int64.Parse(arg, System.Globalization.NumberStyles.HexNumber);
                // With Digit_Number 4, "1a" becomes 26 and is stored as "001A". Longer values are
                // not cut, so "12345" stays five digits.
                Current_value = Conversion.ToString("X"+Digit_Number.ToString());
            }
        }
        /// <summary>
        /// Checking value from product to IHM
        /// </summary>
        /// <param name="arg"></param>
        public override void Checking_From_ZENMETRO(string arg)
        {
            Current_value = arg;
        }
        /// <summary>
        /// Display the description
        /// </summary>
        /// <returns></returns>
        public override List<string> Display_Values()
        {
            List<string> Description = new List<string>();
            Description.Add("0");
            // Maximum is 2^(4*Digit_Number)-1, so 4 digits gives 65535. The list order is minimum,
            // maximum, then digit count.
            Description.Add((Math.Pow(2,Digit_Number*4)-1).ToString());
            Description.Add(Digit_Number.ToString());
            return Description;
        }
        /// <summary>
        /// Convert the hexadecimal to string
        /// </summary>
        /// <returns></returns>
        public override string Display_Current_Value()
        {
            string Display = "";
            try
            {
                // For example "001A" displays as "26". A null or unparsable value displays as "0".
                Display = Int64.Parse(Current_value, System.Globalization.NumberStyles.HexNumber).ToString();
            }
            catch { Display = "0"; }
            return Display;
        }
#endregion
    }
}
