/*
 * Runs each window's sequence of business-layer calls against the serial modem that a Modem
 * instance starts. Each test creates a Modem with a device name, a product family, a firmware
 * string and any preset registers. It then goes through Select, Port_Parameters,
 * Setup_Port_Parameters and Product_Access, or through the shortcut Modem.Connect. Queued
 * operations are waited out with Wait_Idle before their results are read. Each test ends with
 * Dispose on the product, and the using block kills the modem process.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Binding_RadioLinkTest_Form;
using Business_Layer_ZENMETRO;
using Xunit;

namespace Business_Layer_ZENMETRO_Tests
{
    /// <summary>
    /// One test a job: the business-layer calls that its window makes, against the stand-in modem
    /// </summary>
    public class Jobs_Tests
    {
        [Fact]
        public void Advanced_Configuration_Manual_Connects_And_A_Wrong_Port_Fails()
        {
            using (Modem Modem = new Modem("manual", "ZENMETRO_RADIO", "ZRM-V1.2.0"))
            {
                Interface_Business_ZENMETRO Product = Modem.Select("ZENMETRO_RADIO");
                // Each product header is formatted as display_order then display_name after
                // sorting by display_order, so the radio modem is listed first as "1 ZENMETRO
                // Radio modem".
                Assert.Equal(new[] { "1 ZENMETRO Radio modem", "2 ZENMETRO Bluetooth modem" }, Product.List_Product().Select(Product.Display_Parameters).OrderBy(Header => Header.display_order).Select(Header => Header.display_order + " " + Header.display_name));
                List<string> Parameters = Modem.Port_Parameters(Product, false);
                // The list alternates name and value, so the even positions are the names in the
                // order the manual page shows them.
                Assert.Equal(new[] { "PORT_NAME", "BAUDRATE", "DATA_BITS", "PARITY", "STOP_BITS", "CMD_MODE_IN" }, Parameters.Where((Value, Index) => Index % 2 == 0));
                Product.Setup_Port_Parameters(Parameters);
                Product.Product_Access();
                Assert.Equal(Status_Product_enum.PRODUCT_READY, Product.Get_Status());
                Product.Dispose(false);

                Interface_Business_ZENMETRO Wrong = Modem.Select("ZENMETRO_RADIO");
                Parameters = Modem.Port_Parameters(Wrong, false);
                // The value for PORT_NAME becomes the length of the port list, one past its last
                // index, so no listed port is selected.
                Parameters[1] = Wrong.Service_Values("PORT_NAME").Count.ToString();
                Wrong.Setup_Port_Parameters(Parameters);
                // The status is checked right after setup, without Product_Access, and the problem
                // is already reported.
                Assert.Equal(Status_Product_enum.COMMUNICATION_PROBLEM, Wrong.Get_Status());
                Wrong.Dispose(false);
            }
        }

        [Fact]
        public void Search_Scans_Then_Quick_Start_Resets_Reads_And_Saves()
        {
            using (Modem Modem = new Modem("scan", "ZENMETRO_RADIO", "ZRM-V1.2.0", "S101=9"))
            {
                Interface_Business_ZENMETRO Product = Modem.Select("ZENMETRO_RADIO");
                List<string> Tried = new List<string>();
                Product.Setup_Port_Parameters(Modem.Port_Parameters(Product, true));
                // Each scan attempt is recorded as baud-bits-parity-stop-command; the single
                // expected entry means the modem answered on the first setting tried.
                Product.ZENMETRO_Initialization.ScanProgressEvent += (Baud_Rate, Data_Bits, Parity, Stop_Bits, Command_Character) => Tried.Add(Baud_Rate + "-" + Data_Bits + "-" + Parity + "-" + Stop_Bits + "-" + Command_Character);
                Product.Product_Access();
                Assert.Equal(Status_Product_enum.PRODUCT_READY, Product.Get_Status());
                // A scan only takes place because Port_Parameters was called with Scan true, so
                // only PORT_NAME was given.
                Assert.Equal(new[] { "9600-8-None-One-0" }, Tried);

                // Restoring defaults is queued like the reading after it; Wait_Idle lets both
                // finish before S101 is read.
                Product.Global_Function_Management(Product_Global_Operation.RESTORE_DEFAULT_REGISTER);
                Product.Global_Function_Management(Product_Global_Operation.GLOBAL_REGISTERS_READING);
                Modem.Wait_Idle(Product);
                // The modem started with S101=9, so reading "5" proves the defaults were restored.
                Assert.Equal("5", Product.Read_Register_Value("S101"));
                // The restored values are not yet saved in the product; SAVE_REGISTERS clears the
                // flag.
                Assert.Equal("True", Product.Description_Product(Product_Information_Type.REGISTERS_UNSAVED)[0]);
                Product.Global_Function_Management(Product_Global_Operation.SAVE_REGISTERS);
                Modem.Wait_Idle(Product);
                Assert.Equal("False", Product.Description_Product(Product_Information_Type.REGISTERS_UNSAVED)[0]);
                Product.Dispose(false);
            }
        }

        [Fact]
        public void Pin_Code_Is_Asked_And_Only_The_Right_One_Opens()
        {
            // S240=1 and S241=4321 start the modem with a PIN set, so access stops at
            // PIN_CODE_REQUEST.
            using (Modem Modem = new Modem("pin", "ZENMETRO_RADIO", "ZRM-V1.2.0", "S101=9", "S240=1", "S241=4321"))
            {
                Interface_Business_ZENMETRO Product = Modem.Select("ZENMETRO_RADIO");
                Product.Setup_Port_Parameters(Modem.Port_Parameters(Product, true));
                Product.Product_Access();
                Assert.Equal(Status_Product_enum.PIN_CODE_REQUEST, Product.Get_Status());
                // A wrong PIN returns false and must leave the product able to accept the right
                // one.
                Assert.False(Product.Disable_Code_Pin("1234"));
                Assert.True(Product.Disable_Code_Pin("4321"));
                // Without this call the status would not reach PRODUCT_READY after the PIN is
                // accepted.
                Product.Finalize_Initialization();
                Assert.Equal(Status_Product_enum.PRODUCT_READY, Product.Get_Status());
                Product.Global_Function_Management(Product_Global_Operation.RESTORE_DEFAULT_REGISTER);
                Product.Global_Function_Management(Product_Global_Operation.GLOBAL_REGISTERS_READING);
                Modem.Wait_Idle(Product);
                Assert.Equal("5", Product.Read_Register_Value("S101"));
                Product.Dispose(false);
            }
        }

        [Fact]
        public void Configuration_Tab_Shows_Changes_Saves_And_Restores_Registers()
        {
            using (Modem Modem = new Modem("config", "ZENMETRO_RADIO", "ZRM-V1.2.0"))
            {
                Interface_Business_ZENMETRO Product = Modem.Connect("ZENMETRO_RADIO");
                Assert.Equal(new[] { "General", "Radio", "Serial", "Security" }, Product.Description_Product(Product_Information_Type.GROUP_LABEL));
                Assert.Equal(Modem.Port + " : ZENMETRO Radio modem", Product.Description_Product(Product_Information_Type.COMMUNICATION_INFORMATION, Serial_Parameter.PORT_NAME)[0] + " : " + Product.Description_Product(Product_Information_Type.PRODUCT_NAME)[0]);
                // One type per service in List_Services order; the type names are in the product
                // description's own words.
                Assert.Equal(new[] { "Texte", "Texte", "Entier", "Liste", "Liste", "Hexadecimal", "Hexadecimal", "Liste", "Liste", "Texte" }, Product.List_Services().Select(Name => Product.Service_Information(Name, Service_Information_Type.TYPE)));
                Assert.Equal("Channel Radio True", Product.Service_Information("S101", Service_Information_Type.LABEL) + " " + Product.Service_Information("S101", Service_Information_Type.GROUP) + " " + Product.Service_Information("S101", Service_Information_Type.EDITABLE));
                Assert.Equal("False", Product.Service_Information("S001", Service_Information_Type.EDITABLE));
                Assert.Equal(new[] { "0", "15" }, Product.Service_Values("S101"));
                // Registers in the order S101, S102, S300, S257, each read as its displayed value.
                Assert.Equal("5 1 ZENMETRO 165", string.Join(" ", new[] { "S101", "S102", "S300", "S257" }.Select(Product.Read_Register_Value)));
                Assert.Equal("False", Product.Description_Product(Product_Information_Type.REGISTERS_UNSAVED)[0]);

                // Set values appear in Read_Register_Value only after the global reading below.
                Product.Setup_Service_Value("S101", new List<string>() { "12" });
                Product.Setup_Service_Value("S102", new List<string>() { "3" });
                Product.Setup_Service_Value("S257", new List<string>() { "1F" });
                Product.Setup_Service_Value("S300", new List<string>() { "NODE 7" });
                Product.Global_Function_Management(Product_Global_Operation.GLOBAL_REGISTERS_READING);
                Modem.Wait_Idle(Product);
                // Hexadecimal "1F" reads back as the decimal 31, and "NODE 7" comes back from the
                // product as "NODE07".
                Assert.Equal("12 3 NODE07 31", string.Join(" ", new[] { "S101", "S102", "S300", "S257" }.Select(Product.Read_Register_Value)));
                Assert.Equal("True", Product.Description_Product(Product_Information_Type.REGISTERS_UNSAVED)[0]);
                Product.Global_Function_Management(Product_Global_Operation.SAVE_REGISTERS);
                Modem.Wait_Idle(Product);
                Assert.Equal("False", Product.Description_Product(Product_Information_Type.REGISTERS_UNSAVED)[0]);

                Product.Global_Function_Management(Product_Global_Operation.RESTORE_DEFAULT_REGISTER);
                Product.Global_Function_Management(Product_Global_Operation.GLOBAL_REGISTERS_READING);
                Modem.Wait_Idle(Product);
                // Defaults come back after a save, so RESTORE_DEFAULT_REGISTER does not go back to
                // the last saved values.
                Assert.Equal("5 1 ZENMETRO 165", string.Join(" ", new[] { "S101", "S102", "S300", "S257" }.Select(Product.Read_Register_Value)));

                // After Dispose(true) the test opens the same device itself; "Kping" is the
                // modem's echo of "ping", prefixed with K.
                Assert.True(Product.Dispose(true));
                using (SerialPort Port = new SerialPort(Modem.Port))
                {
                    Port.Open();
                    Port.Write("ping");
                    // The pause gives the echo time to arrive before ReadExisting, which does not
                    // wait.
                    Thread.Sleep(300);
                    Assert.Equal("Kping", Port.ReadExisting());
                }
            }
        }

        [Fact]
        public void Export_Then_Import_Puts_The_Registers_Back()
        {
            string File_Path = Path.GetTempFileName();
            string Other_Family = Path.GetTempFileName();
            // A well-formed file for the Bluetooth family, used to check that a file for another
            // product is refused.
            File.WriteAllText(Other_Family, "<ConfigurationFile><ProductName>ZENMETRO Bluetooth modem</ProductName><FirmwareVersion>V1</FirmwareVersion><RegisterList /></ConfigurationFile>");
            using (Modem Modem = new Modem("export", "ZENMETRO_RADIO", "ZRM-V1.2.0", "S101=11", "S258=CAFE0001"))
            {
                Interface_Business_ZENMETRO Product = Modem.Connect("ZENMETRO_RADIO");
                Product.Configuration_Management_Operation(Configuration_Operation.EXPORT_REGISTERS, File_Path);
                string Exported = File.ReadAllText(File_Path);
                Assert.Contains("<RegisterName>S101</RegisterName>", Exported);
                Assert.Contains("<RegisterValue>CAFE0001</RegisterValue>", Exported);
                // S001 is not editable, so it is left out of the export.
                Assert.DoesNotContain("S001", Exported);

                Assert.Equal("False", Product.Configuration_Management_Operation(Configuration_Operation.CHECK_FILE, Other_Family));
                // The file's product name is reported even though CHECK_FILE returned "False".
                Assert.Equal("ZENMETRO Bluetooth modem", Product.Configuration_Management_Operation(Configuration_Operation.PRODUCT_NAME));
                // The registers are set back to their defaults before the import, so the values
                // read afterwards can only come from the file.
                Product.Global_Function_Management(Product_Global_Operation.RESTORE_DEFAULT_REGISTER);
                Modem.Wait_Idle(Product);
                Assert.Equal("True", Product.Configuration_Management_Operation(Configuration_Operation.CHECK_FILE, File_Path));
                Assert.Equal("ZENMETRO Radio modem V1", Product.Configuration_Management_Operation(Configuration_Operation.PRODUCT_NAME) + " " + Product.Configuration_Management_Operation(Configuration_Operation.FIMRWARE_VERSION));
                Product.Configuration_Management_Operation(Configuration_Operation.IMPORT_REGISTERS);
                Product.Global_Function_Management(Product_Global_Operation.GLOBAL_REGISTERS_READING);
                Modem.Wait_Idle(Product);
                // The file stores S258 as CAFE0001, but it is read back as the decimal value of
                // 0xCAFE0001.
                Assert.Equal("11 " + 0xCAFE0001L, Product.Read_Register_Value("S101") + " " + Product.Read_Register_Value("S258"));
                Product.Dispose(false);
            }
        }

        [Fact]
        public void Bluetooth_Management_Scans_Connects_And_Disconnects()
        {
            // After S500 (the local address), the extra arguments are the two peripherals that
            // SCAN_PERIPHERIC must return, in the same order.
            using (Modem Modem = new Modem("bluetooth", "ZENMETRO_BLUETOOTH", "ZBT-V1.0.3", "S500=0012F3000001", "A1B2C3D4E5F6", "0A0B0C0D0E0F"))
            {
                Interface_Business_ZENMETRO Product = Modem.Connect("ZENMETRO_BLUETOOTH");
                Assert.Equal("BLUETOOTH", Product.Description_Product(Product_Information_Type.PRODUCT_CATEGORY)[0]);
                // S230 is used by the radio link test and is not supported by the Bluetooth
                // family.
                Assert.False(Product.Is_Register_Supported("S230"));
                Assert.Equal(new[] { "0012F3000001" }, Product.Bluetooth_Function_Management(Bluetooth_Operation.LOCAL_BLUETOOTH_ADDRESS, new List<string>()));
                Assert.Equal(new[] { "False" }, Product.Bluetooth_Function_Management(Bluetooth_Operation.STATUS_CONNECTION, new List<string>()));
                Assert.Equal(new[] { "A1B2C3D4E5F6", "0A0B0C0D0E0F" }, Product.Bluetooth_Function_Management(Bluetooth_Operation.SCAN_PERIPHERIC, new List<string>()));
                // Each operation returns a one-item list whose "True" or "False" reports the
                // result.
                Assert.Equal(new[] { "True" }, Product.Bluetooth_Function_Management(Bluetooth_Operation.CONNECT_REMOTE, new List<string>() { "A1B2C3D4E5F6" }));
                Assert.Equal(new[] { "True" }, Product.Bluetooth_Function_Management(Bluetooth_Operation.STATUS_CONNECTION, new List<string>()));
                Assert.Equal(new[] { "True" }, Product.Bluetooth_Function_Management(Bluetooth_Operation.DISCONNECT_BLUETOOTH, new List<string>()));
                Assert.Equal(new[] { "False" }, Product.Bluetooth_Function_Management(Bluetooth_Operation.STATUS_CONNECTION, new List<string>()));
                Product.Dispose(false);
            }
        }

        [Fact]
        public void Communication_Terminal_Receives_The_Echo_Of_What_It_Sends()
        {
            using (Modem Modem = new Modem("terminal", "ZENMETRO_RADIO", "ZRM-V1.2.0"))
            {
                Interface_Business_ZENMETRO Product = Modem.Connect("ZENMETRO_RADIO");
                Product.Send_Data("hello");
                // The modem echoes what it receives, prefixed with K; Receive polls until it reads
                // something other than an empty string.
                Assert.Equal("Khello", Modem.Receive(Product));
                Product.Dispose(false);
            }
        }

        [Fact]
        public void Radio_Link_Test_Sends_Frames_And_Counts_Their_Echoes()
        {
            using (Modem Modem = new Modem("radiolink", "ZENMETRO_RADIO", "ZRM-V1.2.0"))
            {
                Interface_Business_ZENMETRO Product = Modem.Connect("ZENMETRO_RADIO");
                // S230 set to 1 before the form opens; Wait_Idle makes sure the write has gone
                // out.
                Product.Setup_Service_Value("S230", new List<string>() { "1" });
                Modem.Wait_Idle(Product);
                RadioLinkForm Form = new RadioLinkForm(Product);
                DataGridView Grid = (DataGridView)Form.Controls.Find("grid", true)[0];
                // Automatic column sizing is turned off for the grid before the form is shown.
                Grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                Form.Show();
                ((Button)Form.Controls.Find("bpStart", true)[0]).PerformClick();
                List<DataGridViewRow> Rows = new List<DataGridViewRow>();
                // Polls up to 1500 × 10 ms (15 s) until a row with ID 3 appears; DoEvents pumps
                // the form's messages so its handlers run on this thread.
                for (int Wait = 0; Wait < 1500 && !Rows.Any(Row => Row.Cells["ID"].Value.Equals(3)); Wait++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                    // The new-record row is excluded so that only frames the form has added are
                    // counted.
                    Rows = Grid.Rows.Cast<DataGridViewRow>().Where(Row => !Row.IsNewRow).ToList();
                }
                ((Button)Form.Controls.Find("bpStop", true)[0]).PerformClick();

                Assert.Equal(3, Rows.Count);
                Assert.All(Rows, Row => Assert.Equal("-80 dBm -75 dBm OK", Row.Cells["RSSI_Local"].Value + " " + Row.Cells["RSSI_Remote"].Value + " " + Row.Cells["Status"].Value));
                Assert.Equal("12345678_3_PAYLOAD", Rows[2].Cells["Data"].Value);
                // The counter text compares the frames sent and received, three each, plus a third
                // value expected to be 0.
                Assert.Equal("003 / 003 / 0", Form.Controls.Find("textTXRX", true)[0].Text);
                Form.Close();
                Product.Dispose(false);
            }
        }
    }
}
