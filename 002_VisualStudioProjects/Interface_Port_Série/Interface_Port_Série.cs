/*
 * Wraps one SerialPort. Its settings are applied from name/value string pairs and read back as
 * strings. Writes, flushes and reads do nothing on a closed port, and reads then return an empty
 * string, so callers may use the port before it opens. After Dispose, Open_Port no longer reopens
 * the port.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Interface_Port_Série
{
    /// <summary>
    /// Serial port used by the product header and the product management
    /// </summary>
    public class Interface_Port_Série
    {
        #region Variables
        private SerialPort Serial_Port = new SerialPort();
        /// <summary>
        /// The list from the last Get_Port_Names call; PORT_NAME indexes refer to this list, and it
        /// is fetched on first use if still null.
        /// </summary>
        private List<string> Port_Names;
        /// <summary>
        /// Set by Dispose; Open_Port checks it and never opens the port afterwards.
        /// </summary>
        private bool Disposed;

        public string Baud_Rate { get { return Serial_Port.BaudRate.ToString(); } }
        public string Data_Bits { get { return Serial_Port.DataBits.ToString(); } }
        public string Parity_Value { get { return Serial_Port.Parity.ToString(); } }
        public string Stop_Bits { get { return Serial_Port.StopBits.ToString(); } }
        public string FlowControl { get { return Serial_Port.Handshake.ToString(); } }
        public string Port_Name { get { return Serial_Port.PortName; } }
        /// <summary>
        /// "True" on a closed port as well, because there is nothing left to send then.
        /// </summary>
        public string OutPut_Buffer_Empty { get { return (!Serial_Port.IsOpen || Serial_Port.BytesToWrite == 0).ToString(); } }
        #endregion

        #region Public methods
        /// <summary>
        /// Apply the pairs "NAME", value; PORT_NAME is an index in the last Get_Port_Names list
        /// </summary>
        /// <param name="Parameters"></param>
        public void Set_Port_Parameters(List<string> Parameters)
        {
            // Count - 1 as the bound stops a trailing name without a value from being read, so for
            // 5 items only the pairs at 0 and 2 are applied.
            for (int Index = 0; Index < Parameters.Count - 1; Index += 2)
            {
                string Value = Parameters[Index + 1];
                // Names not listed here are skipped without error, for example CMD_MODE_IN.
                switch (Parameters[Index])
                {
                    case "PORT_NAME":
                        List<string> Names = Port_Names ?? Get_Port_Names();
                        int Port_Index;
                        // With Names ["COM1", "COM3"], "1" selects "COM3". "5", "-1" or
                        // "/dev/ttyUSB_x" are not valid indexes and are used directly as the port
                        // name.
                        Serial_Port.PortName = int.TryParse(Value, out Port_Index) && Port_Index >= 0 && Port_Index < Names.Count ? Names[Port_Index] : Value;
                        break;
                    case "BAUDRATE":
                        // Convert.ToInt32 throws on non-numeric text, which stops the pairs that
                        // come after it.
                        Serial_Port.BaudRate = Convert.ToInt32(Value);
                        break;
                    case "DATA_BITS":
                        Serial_Port.DataBits = Convert.ToInt32(Value);
                        break;
                    case "PARITY":
                        // Case-insensitive parse, so "none" gives Parity.None; an unknown name
                        // throws.
                        Serial_Port.Parity = (Parity)Enum.Parse(typeof(Parity), Value, true);
                        break;
                    case "STOP_BITS":
                        Serial_Port.StopBits = (StopBits)Enum.Parse(typeof(StopBits), Value, true);
                        break;
                    case "HANDSHAKE":
                        Serial_Port.Handshake = (Handshake)Enum.Parse(typeof(Handshake), Value, true);
                        break;
                }
            }
        }

        public bool Open_Port()
        {
            try
            {
                // Open exceptions, for example a missing port, are swallowed, and the result is
                // read from IsOpen.
                if (!Disposed && !Serial_Port.IsOpen)
                {
                    Serial_Port.Open();
                }
            }
            catch { }
            // Also true when the port was already open before this call.
            return Serial_Port.IsOpen;
        }

        public void Close_Port()
        {
            if (Serial_Port.IsOpen)
            {
                Serial_Port.Close();
            }
        }

        public bool Status_Port()
        {
            return Serial_Port.IsOpen;
        }

        public void Dispose()
        {
            Close_Port();
            // Set after closing, so a disposed wrapper stays closed.
            Disposed = true;
        }

        // A closed port reads nothing and writes nothing: the callers send before knowing whether it opened
        public void Flush_Buffers()
        {
            if (Serial_Port.IsOpen)
            {
                Serial_Port.DiscardInBuffer();
                Serial_Port.DiscardOutBuffer();
            }
        }

        public void Write_Data(string Data)
        {
            if (Serial_Port.IsOpen)
            {
                Serial_Port.Write(Data);
            }
        }

        public bool Data_In_Buffer()
        {
            // False on a closed port instead of throwing.
            return Serial_Port.IsOpen && Serial_Port.BytesToRead > 0;
        }

        public string Read_Data()
        {
            // ReadExisting returns what is buffered without waiting, so an empty string is a
            // normal result.
            return Serial_Port.IsOpen ? Serial_Port.ReadExisting() : "";
        }

        public List<string> Get_Port_Names()
        {
            // Refreshes the cache that Set_Port_Parameters uses to turn a PORT_NAME index into a
            // name.
            Port_Names = new List<string>(SerialPort.GetPortNames());
            return Port_Names;
        }
        #endregion
    }
}
