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
            // ZENMETRO_Format "00" pads to two digits: "7" gives "07", "99" is clamped to the
            // maximum as "15", and "1" from the product side is clamped to the minimum as "02".
            Number_Parameter Parameter = new Number_Parameter() { Default_value = "5", Regular_expression = "^[0-9]+$", Minimum_Value = 2, Maximum_Value = 15, ZENMETRO_Format = "00" };
            Parameter.Checking_From_IHM("7");
            Assert.Equal("07", Parameter.Current_value);
            Parameter.Checking_From_IHM("99");
            Assert.Equal("15", Parameter.Current_value);
            Parameter.Checking_From_ZENMETRO("1");
            Assert.Equal("02", Parameter.Current_value);
            // "-3" fails ^[0-9]+$, so the value becomes the default "5" exactly as written,
            // without the "00" format.
            Parameter.Checking_From_IHM("-3");
            Assert.Equal("5", Parameter.Current_value);
            // Minimum and maximum are shown unformatted.
            Assert.Equal(new[] { "2", "15" }, Parameter.Display_Values());
        }

        [Fact]
        public void Hexadecimal_Parameter_Pads_Its_Digits_And_Shows_Decimal()
        {
            // Digit_Number 4 sets both the padding width and, per the last assertion, the display
            // maximum 65535, that is FFFF.
            Hexadecimal_Parameter Parameter = new Hexadecimal_Parameter() { Default_value = "00A5", Regular_expression = "^[0-9A-Fa-f]+$", Digit_Number = 4 };
            // "1f" is upper-cased and left-padded to "001F", whose decimal display is 31.
            Parameter.Checking_From_IHM("1f");
            Assert.Equal("001F", Parameter.Current_value);
            Assert.Equal("31", Parameter.Display_Current_Value());
            // "XYZ" fails the hexadecimal expression, so the value returns to the default "00A5".
            Parameter.Checking_From_IHM("XYZ");
            Assert.Equal("00A5", Parameter.Current_value);
            // A non-hexadecimal value from the product side is expected to display as "0".
            Parameter.Checking_From_ZENMETRO("zz");
            Assert.Equal("0", Parameter.Display_Current_Value());
            Assert.Equal(new[] { "0", "65535", "4" }, Parameter.Display_Values());
        }

        [Fact]
        public void List_Parameter_Maps_Index_Product_And_Software_Values()
        {
            // The three lists are parallel: index i gives the product value, the software value
            // and the display text.
            List_Parameter Parameter = new List_Parameter()
            {
                Product_Parameters_List = new List<string>() { "0", "1" },
                Software_Parameters_List = new List<string>() { "False", "True" },
                Display_Parameters_List = new List<string>() { "Disabled", "Enabled" },
                Default_value = "0"
            };
            // The IHM side gives an index; the expected string shows Display_Current_Value
            // returning "1" here, not "Enabled".
            Parameter.Checking_From_IHM("1");
            Assert.Equal("1 True 1", Parameter.Current_value + " " + Parameter.Software_Current_Value() + " " + Parameter.Display_Current_Value());
            // Index 7 is past the lists, so the value falls back to the default "0".
            Parameter.Checking_From_IHM("7");
            Assert.Equal("0", Parameter.Current_value);
            // The product side gives a product value; "9" is not in Product_Parameters_List and
            // falls back to the default.
            Parameter.Checking_From_ZENMETRO("1");
            Assert.Equal("1", Parameter.Current_value);
            Parameter.Checking_From_ZENMETRO("9");
            Assert.Equal("0", Parameter.Current_value);
        }

        [Fact]
        public void Text_Parameter_Replaces_Forbidden_Characters()
        {
            // Here Regular_expression names the forbidden characters: each non-digit of "1a2b"
            // becomes "0", giving "1020" within Max_Length 4.
            Text_Parameter Parameter = new Text_Parameter() { Default_value = "", Regular_expression = "[^0-9]", Max_Length = 4 };
            Parameter.Checking_From_IHM("1a2b");
            Assert.Equal("1020", Parameter.Current_value);
            Assert.Equal(new[] { "4", "[^0-9]" }, Parameter.Display_Values());
            // With no expression or length set, any text is kept as typed.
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
                // The wizard's Previous then Next tries again on the same port
                for (int Attempt = 0; Attempt < 2; Attempt++)
                {
                    // Each attempt sets the port again, and the second Product_Access must give
                    // the same refusal as the first.
                    Product.Setup_Port_Parameters(Modem.Port_Parameters(Product, false));
                    Product.Product_Access();
                    Assert.Equal(Status, Product.Get_Status());
                }
                // Dispose(false) closes without the save that Dispose(true) is expected to send in
                // the closing test below.
                Product.Dispose(false);
            }
        }

        [Theory]
        [InlineData(true, Status_Product_enum.PRODUCT_READY)]
        [InlineData(false, Status_Product_enum.CONFIGURATION_FILE_LOADING_PROBLEM)]
        public void Later_Version_Interval_Or_Missing_Configuration_File_Is_Handled(bool With_Configuration_File, Status_Product_enum Status)
        {
            // Adds a second interval, V2 with mask OTHER-V#####, after the existing ones, so
            // "ZRM-V1.2.0" must still be matched to V1 despite a later interval that does not fit
            // it.
            string Header = File.ReadAllText(Path.Combine(Modem.Products, "ZENMETRO_RADIO_Header.xml")).Replace("</Version_List>", "<Version_Interval><compatible_version>V2</compatible_version><version_mask>OTHER-V#####</version_mask></Version_Interval></Version_List>");
            // Null leaves the V1 configuration file out of the folder, the case expected to give
            // CONFIGURATION_FILE_LOADING_PROBLEM.
            string Folder = Product_Folder(Header, With_Configuration_File ? File.ReadAllText(Path.Combine(Modem.Products, "ZENMETRO_RADIO_V1.xml")) : null);
            using (Modem Modem = new Modem("interval", "ZENMETRO_RADIO", "ZRM-V1.2.0"))
            {
                Interface_Business_ZENMETRO Product = Modem.Select("ZENMETRO_RADIO", Folder);
                Product.Setup_Port_Parameters(Modem.Port_Parameters(Product, false));
                Product.Product_Access();
                Assert.Equal(Status, Product.Get_Status());
                Product.Dispose(false);
            }
        }

        [Fact]
        public void Pin_Code_Deactivation_Without_Reply_Is_Sent_Once()
        {
            string Configuration = File.ReadAllText(Path.Combine(Modem.Products, "ZENMETRO_RADIO_V1.xml"));
            string Timeout = "<Timeout>200</Timeout>";
            // LastIndexOf with a start index searches backwards, so this finds the last
            // "<Timeout>200</Timeout>" before the first "AT+PINOFF". If either string is missing,
            // Pin_Timeout is -1 and Remove throws.
            int Pin_Timeout = Configuration.LastIndexOf(Timeout, Configuration.IndexOf("AT+PINOFF"));
            // A timeout of 1 makes the command expire before the modem answers, the no-reply case
            // this test covers.
            string Folder = Product_Folder(File.ReadAllText(Path.Combine(Modem.Products, "ZENMETRO_RADIO_Header.xml")), Configuration.Remove(Pin_Timeout, Timeout.Length).Insert(Pin_Timeout, "<Timeout>1</Timeout>"));
            using (Modem Modem = new Modem("pinoff", "ZENMETRO_RADIO", "ZRM-V1.2.0", "S240=1", "S241=4321"))
            {
                Interface_Business_ZENMETRO Product = Modem.Select("ZENMETRO_RADIO", Folder);
                Product.Setup_Port_Parameters(Modem.Port_Parameters(Product, true));
                Product.Product_Access();
                // Disable_Code_Pin is expected to report success although its command gets no
                // reply in time.
                Assert.True(Product.Disable_Code_Pin("4321"));
                Product.Finalize_Initialization();
                Product.Global_Function_Management(Product_Global_Operation.GLOBAL_REGISTERS_READING);
                // Waits for the queued register reading to finish before data is sent.
                Modem.Wait_Idle(Product);
                Product.Send_Data("hi");
                Assert.Equal("Khi", Modem.Receive(Product));
                Product.Setup_Service_Value("S101", new List<string>() { "7" });
                Modem.Wait_Idle(Product);
                // A zero counter shows the queued S101 write was carried out, not left pending.
                Assert.Equal("0", Product.Description_Product(Product_Information_Type.OPERATION_TO_DO_COUNTER)[0]);
                // Across access, initialization, reading and the later write, the deactivation
                // must have been sent only once.
                Assert.Single(Modem.Commands, Command => Command.StartsWith("AT+PINOFF"));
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
                // Only commands recorded after this count are compared, so the connection traffic
                // is ignored.
                int Before = Modem.Commands.Count;
                Product.Dispose(true);
                // Exactly AT&W then ATO must follow, in that order, with nothing else.
                Assert.Equal(new[] { "AT&W", "ATO" }, Modem.Commands.GetRange(Before, Modem.Commands.Count - Before));
            }
        }

        [Fact]
        public void Broken_Configuration_File_Is_Refused()
        {
            string File_Path = Path.GetTempFileName();
            // The XML is cut off before its closing tags, so it cannot be parsed.
            File.WriteAllText(File_Path, "<ConfigurationFile><ProductName>ZENMETRO");
            ConfigurationManagement Configuration = new ConfigurationManagement();
            // A refused file must also leave no product configuration behind.
            Assert.False(Configuration.Check_Configuration_File(null, File_Path));
            Assert.Null(Configuration.Get_Product_Configuration());
        }

        /// <summary>
        /// A product folder holding ZENMETRO_RADIO's header and, when given, its V1 configuration file
        /// </summary>
        private static string Product_Folder(string Header, string Configuration)
        {
            // A random name under the temp path gives each call its own folder.
            string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            File.WriteAllText(Path.Combine(Folder, "ZENMETRO_RADIO_Header.xml"), Header);
            // With a null configuration the folder holds the header only.
            if (Configuration != null)
            {
                File.WriteAllText(Path.Combine(Folder, "ZENMETRO_RADIO_V1.xml"), Configuration);
            }
            return Folder;
        }
    }
}
