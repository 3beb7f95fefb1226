// Stand-in for a ZENMETRO modem (a device, not rebuilt): it reads the serial bytes on its stdin and answers on
// its stdout, behind a pseudo-terminal (Start_Modem.sh). It speaks the commands of the product files of the
// current folder: <family>_Header.xml and the configuration file that it names. Each command it treats is
// written on its stderr, as a line monitor would show it.
// Arguments: <family> <firmware version string> [REGISTER=VALUE ...] [remote Bluetooth address ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Modem_Stand_In
{
    class Modem_Stand_In
    {
        #region Variables
        static Encoding Latin1 = Encoding.GetEncoding(28591);
        static Stream Output = Console.OpenStandardOutput();
        static StringBuilder Pending = new StringBuilder();
        static DateTime Last_Byte;

        static XElement Header, Configuration;
        static Dictionary<string, string> Registers = new Dictionary<string, string>();
        static Dictionary<string, string> Defaults = new Dictionary<string, string>();
        static List<string> Remotes = new List<string>();
        static string Firmware, Ack, Nack, Pin_On_Value;
        static bool Command_Mode, Locked, Linked;
        #endregion

        #region Main
        static void Main(string[] Args)
        {
            Header = XElement.Load(Args[0] + "_Header.xml", LoadOptions.PreserveWhitespace);
            Configuration = XElement.Load(Args[0] + "_" + Header.Element("Version_List").Element("Version_Interval").Element("compatible_version").Value + ".xml", LoadOptions.PreserveWhitespace);
            Firmware = Args[1];
            foreach (XElement Service in Configuration.Element("Liste_Services").Elements("Service"))
            {
                XElement Description = Service.Element("Value_Description");
                Ack = Description.Element("Acknowledge").Value;
                Nack = Description.Element("Nonacknowledge").Value;
                XElement Parameter = Description.Elements().FirstOrDefault(Element => Element.Name.LocalName.StartsWith("Parametre_"));
                if (Parameter != null)
                {
                    Defaults[Description.Element("Name").Value] = Parameter.Element("Default_value").Value;
                }
            }
            XElement Pin_Enable = Service_Of(Key("pin_code_enable"));
            if (Pin_Enable != null)
            {
                XElement List = Pin_Enable.Element("Value_Description").Element("Parametre_Liste");
                int Index = List.Element("Software_Value_List").Elements().Select(Element => Element.Value).ToList().IndexOf("True");
                Pin_On_Value = List.Element("Product_Value_List").Elements().ElementAt(Index).Value;
            }
            Reset_Registers();
            foreach (string Argument in Args.Skip(2))
            {
                if (Argument.Contains("="))
                {
                    Registers[Argument.Split('=')[0]] = Argument.Substring(Argument.IndexOf('=') + 1);
                }
                else
                {
                    Remotes.Add(Argument);
                }
            }

            new Thread(Read_Input) { IsBackground = true }.Start();
            while (true)
            {
                Thread.Sleep(5);
                string Chunk = null;
                lock (Pending)
                {
                    if (Pending.Length != 0 && (DateTime.Now - Last_Byte).TotalMilliseconds > 20)
                    {
                        Chunk = Pending.ToString();
                        Pending.Clear();
                    }
                }
                if (Chunk != null)
                {
                    Treat_Chunk(Chunk);
                }
            }
        }

        static void Read_Input()
        {
            Stream Input = Console.OpenStandardInput();
            byte[] Buffer = new byte[4096];
            int Count;
            while ((Count = Input.Read(Buffer, 0, Buffer.Length)) > 0)
            {
                lock (Pending)
                {
                    Pending.Append(Latin1.GetString(Buffer, 0, Count));
                    Last_Byte = DateTime.Now;
                }
            }
            Environment.Exit(0);
        }
        #endregion

        #region Treatment
        static void Treat_Chunk(string Chunk)
        {
            if (Chunk == Header.Element("command_mode_in").Element("string_command").Value)
            {
                if (!Command_Mode)
                {
                    Locked = Pin_On_Value != null && Registers[Service_Name("pin_code_enable")] == Pin_On_Value;
                }
                Command_Mode = true;
                Answer(Header.Element("command_mode_in").Element("confirmation").Value);
            }
            else if (!Command_Mode)
            {
                string Local_Rssi = Registers.ContainsKey("S230") && Registers["S230"] == "1" ? "P" : "";
                Answer(Local_Rssi + "K" + Chunk);
            }
            else
            {
                foreach (string Command in Chunk.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Answer(Treat_Command(Command));
                }
            }
        }

        static string Treat_Command(string Command)
        {
            Console.Error.WriteLine(Command);
            string Argument = Command.Contains(" ") ? Command.Substring(Command.IndexOf(' ') + 1) : "";
            string Name = Command.Split(' ')[0];
            string Pin_Access = Header.Element("pin_code_access").Element("string_command").Value;

            if (Name == Service_Name("mode_commande_out"))
            {
                Command_Mode = false;
                return Ack;
            }
            if (Command.StartsWith(Pin_Access))
            {
                Locked = Locked && Command.Substring(Pin_Access.Length) != Registers[Service_Name("pin_code_value_register")];
                return Locked ? Header.Element("pin_code_access").Element("error").Value : Header.Element("pin_code_access").Element("confirmation").Value;
            }
            if (Name == Service_Name("pin_code_desactivation"))
            {
                Locked = Locked && Argument != Registers[Service_Name("pin_code_value_register")];
                return Locked ? Nack : Ack;
            }
            if (Locked)
            {
                return Command == Header.Element("version_reading").Element("string_command").Value ? Header.Element("version_reading").Element("error").Value : Nack;
            }
            if (Command == Header.Element("version_reading").Element("string_command").Value)
            {
                return Firmware + "\r\n";
            }
            if (Name == Service_Name("registers_display"))
            {
                string Separator = Service_Of(Key("registers_display")).Element("Value_Description").Element("Response_Separator").Value;
                return string.Concat(Registers.Select(Register => Register.Key + "=" + Register.Value + Separator));
            }
            if (Name == Service_Name("registers_reset"))
            {
                Reset_Registers();
                return Ack;
            }
            if (Name == Service_Name("save_registers"))
            {
                return Ack;
            }
            if (Name == Service_Name("bluetooth_scan"))
            {
                return string.Concat(Remotes.Select(Remote => "Address=" + Remote + ", ClassOfDevice=001F00\r\n")) + Ack;
            }
            if (Name == Service_Name("bluetooth_status_connection"))
            {
                return Linked ? "LINK ESTABLISHED\r\n" : "LINK RELEASED\r\n";
            }
            if (Name == Service_Name("connect_to_bluetooth") || Name == Service_Name("disconnect_bluetooth"))
            {
                Linked = Name == Service_Name("connect_to_bluetooth");
                return Ack;
            }
            if (Command.StartsWith("AT") && Command.EndsWith("?") && Registers.ContainsKey(Command.Substring(2, Command.Length - 3)))
            {
                string Register = Command.Substring(2, Command.Length - 3);
                return Register + "=" + Registers[Register] + "\r\n";
            }
            if (Command.StartsWith("AT") && Command.Contains("=") && Registers.ContainsKey(Command.Substring(2, Command.IndexOf('=') - 2)))
            {
                Registers[Command.Substring(2, Command.IndexOf('=') - 2)] = Command.Substring(Command.IndexOf('=') + 1);
                return Ack;
            }
            return Nack;
        }
        #endregion

        #region Tools
        static void Answer(string Text)
        {
            byte[] Bytes = Latin1.GetBytes(Text);
            Output.Write(Bytes, 0, Bytes.Length);
            Output.Flush();
        }

        static void Reset_Registers()
        {
            foreach (KeyValuePair<string, string> Default in Defaults)
            {
                Registers[Default.Key] = Default.Value;
            }
        }

        static string Key(string Element_Name)
        {
            XElement Element = Configuration.Element(Element_Name);
            return Element == null ? null : Element.Value;
        }

        static XElement Service_Of(string Service_Key)
        {
            return Configuration.Element("Liste_Services").Elements("Service").FirstOrDefault(Service => Service.Element("Reference").Value == Service_Key);
        }

        static string Service_Name(string Element_Name)
        {
            XElement Service = Service_Of(Key(Element_Name));
            return Service == null ? null : Service.Element("Value_Description").Element("Name").Value;
        }
        #endregion
    }
}
