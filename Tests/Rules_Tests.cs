using System.Collections.Generic;
using System.IO;
using Business_Layer_ZENMETRO;
using Xunit;

namespace Business_Layer_ZENMETRO_Tests
{
    /// <summary>
    /// The rules that the jobs rest on
    /// </summary>
    public class Rules_Tests
    {
        [Fact]
        public void Number_Parameter_Keeps_Its_Limits_And_Falls_Back_On_Its_Default()
        {
            Number_Parameter Parameter = new Number_Parameter() { Default_value = "5", Regular_expression = "^[0-9]+$", Minimum_Value = 2, Maximum_Value = 15, ZENMETRO_Format = "00" };
            Parameter.Checking_From_IHM("7");
            Assert.Equal("07", Parameter.Current_value);
            Parameter.Checking_From_IHM("99");
            Assert.Equal("15", Parameter.Current_value);
            Parameter.Checking_From_ZENMETRO("1");
            Assert.Equal("02", Parameter.Current_value);
            Parameter.Checking_From_IHM("-3");
            Assert.Equal("5", Parameter.Current_value);
            Assert.Equal(new[] { "2", "15" }, Parameter.Display_Values());
        }

        [Fact]
        public void Hexadecimal_Parameter_Pads_Its_Digits_And_Shows_Decimal()
        {
            Hexadecimal_Parameter Parameter = new Hexadecimal_Parameter() { Default_value = "00A5", Regular_expression = "^[0-9A-Fa-f]+$", Digit_Number = 4 };
            Parameter.Checking_From_IHM("1f");
            Assert.Equal("001F", Parameter.Current_value);
            Assert.Equal("31", Parameter.Display_Current_Value());
            Parameter.Checking_From_IHM("XYZ");
            Assert.Equal("00A5", Parameter.Current_value);
            Parameter.Checking_From_ZENMETRO("zz");
            Assert.Equal("0", Parameter.Display_Current_Value());
            Assert.Equal(new[] { "0", "65535", "4" }, Parameter.Display_Values());
        }

        [Fact]
        public void List_Parameter_Maps_Index_Product_And_Software_Values()
        {
            List_Parameter Parameter = new List_Parameter()
            {
                Product_Parameters_List = new List<string>() { "0", "1" },
                Software_Parameters_List = new List<string>() { "False", "True" },
                Display_Parameters_List = new List<string>() { "Disabled", "Enabled" },
                Default_value = "0"
            };
            Parameter.Checking_From_IHM("1");
            Assert.Equal("1 True 1", Parameter.Current_value + " " + Parameter.Software_Current_Value() + " " + Parameter.Display_Current_Value());
            Parameter.Checking_From_IHM("7");
            Assert.Equal("0", Parameter.Current_value);
            Parameter.Checking_From_ZENMETRO("1");
            Assert.Equal("1", Parameter.Current_value);
            Parameter.Checking_From_ZENMETRO("9");
            Assert.Equal("0", Parameter.Current_value);
        }

        [Fact]
        public void Text_Parameter_Replaces_Forbidden_Characters()
        {
            Text_Parameter Parameter = new Text_Parameter() { Default_value = "", Regular_expression = "[^0-9]", Max_Length = 4 };
            Parameter.Checking_From_IHM("1a2b");
            Assert.Equal("1020", Parameter.Current_value);
            Assert.Equal(new[] { "4", "[^0-9]" }, Parameter.Display_Values());
            Parameter = new Text_Parameter();
            Parameter.Checking_From_IHM("free text");
            Assert.Equal("free text", Parameter.Current_value);
        }

        [Theory]
        [InlineData("ZRM-V2.0.0", Status_Product_enum.INCOMPATIBLE_SOFTWARE_VERSION)]
        [InlineData("OTHER-1.0", Status_Product_enum.INCOMPATIBLE_PRODUCT)]
        public void Firmware_Outside_The_Mask_Or_The_Range_Is_Refused(string Firmware, Status_Product_enum Status)
        {
            using (Modem Modem = new Modem("firmware", "ZENMETRO_RADIO", Firmware))
            {
                Interface_Business_ZENMETRO Product = Modem.Select("ZENMETRO_RADIO");
                Product.Setup_Port_Parameters(Modem.Port_Parameters(Product, false));
                Product.Product_Access();
                Assert.Equal(Status, Product.Get_Status());
                Product.Dispose(false);
            }
        }

        [Fact]
        public void Closing_With_Save_After_Data_Mode_Sends_The_Save()
        {
            using (Modem Modem = new Modem("close", "ZENMETRO_RADIO", "ZRM-V1.2.0"))
            {
                Interface_Business_ZENMETRO Product = Modem.Connect("ZENMETRO_RADIO");
                Product.Setup_Service_Value("S101", new List<string>() { "7" });
                Modem.Wait_Idle(Product);
                Product.Send_Data("hi");
                Assert.Equal("Khi", Modem.Receive(Product));
                int Before = Modem.Commands.Count;
                Product.Dispose(true);
                Assert.Equal(new[] { "AT&W", "ATO" }, Modem.Commands.GetRange(Before, Modem.Commands.Count - Before));
            }
        }

        [Fact]
        public void Broken_Configuration_File_Is_Refused()
        {
            string File_Path = Path.GetTempFileName();
            File.WriteAllText(File_Path, "<ConfigurationFile><ProductName>ZENMETRO");
            ConfigurationManagement Configuration = new ConfigurationManagement();
            Assert.False(Configuration.Check_Configuration_File(null, File_Path));
            Assert.Null(Configuration.Get_Product_Configuration());
        }
    }
}
