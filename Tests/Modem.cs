/*
 * Starts the modem for one test as a bash process running stubs/Start_Modem.sh, which creates
 * /dev/ttyUSB_<Name>. The constructor waits for that path to appear. Lines the process writes to
 * standard error are collected in Commands. The helpers repeat what the wizard pages do: Select
 * picks the product family, Port_Parameters builds the name/value list and Connect chains them up
 * to a finished global reading. Dispose kills the process, so each Modem must sit in a using
 * block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Business_Layer_ZENMETRO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Business_Layer_ZENMETRO_Tests
{
    /// <summary>
    /// A stand-in modem on /dev/ttyUSB_Name, started by stubs/Start_Modem.sh
    /// </summary>
    class Modem : IDisposable
    {
        #region Variables
        /// <summary>
        /// Found by walking up from the test binaries' folder to the first folder that holds
        /// "stubs".
        /// </summary>
        public static string Root = Find_Root(AppDomain.CurrentDomain.BaseDirectory);
        public static string Products = Path.Combine(Root, "001_VALTATROZENMETROConfigurationMan", "Descriptions Produit");
        public string Port { get; private set; }
        /// <summary>
        /// Added from the process's error stream on another thread while the modem runs.
        /// </summary>
        public List<string> Commands = new List<string>();
        private Process Socat;
        #endregion

        #region Constructor
        public Modem(string Name, string Family, string Firmware, params string[] Arguments)
        {
            Port = "/dev/ttyUSB_" + Name;
            // A leftover path from an earlier run is removed, so the wait below only ends when the
            // new device exists.
            File.Delete(Port);
            Socat = Process.Start(new ProcessStartInfo("bash", Path.Combine(Root, "stubs", "Start_Modem.sh") + " " + Name + " " + Family + " " + Firmware + " " + string.Join(" ", Arguments)) { UseShellExecute = false, RedirectStandardError = true });
            // A null Data marks the end of the stream and is not stored.
            Socat.ErrorDataReceived += (Sender, Line) => { if (Line.Data != null) Commands.Add(Line.Data); };
            Socat.BeginErrorReadLine();
            // Waits up to 100 × 50 ms (5 s) for the device; if it never appears the constructor
            // still returns, and the test fails later.
            for (int Wait = 0; Wait < 100 && !File.Exists(Port); Wait++)
            {
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            // The process is killed by its id, then given up to 5 s to exit.
            Process.Start("kill", Socat.Id.ToString()).WaitForExit();
            Socat.WaitForExit(5000);
        }
        #endregion

        #region The windows' calls
        /// <summary>
        /// Wizard, product page: the product list (of the given product folder), then the selected product
        /// </summary>
        public static Interface_Business_ZENMETRO Select(string Family, string Folder = null)
        {
            // Folder defaults to the product descriptions of the configuration project.
            new Options_Class().Set_Product_Description_Folder(Folder ?? Products);
            Interface_Business_ZENMETRO Product = new Interface_Business_ZENMETRO();
            Product.Select_Product(Family);
            return Product;
        }

        /// <summary>
        /// Wizard, Search page (PORT_NAME only) or Manual page (every header parameter, as Command_Register shows it)
        /// </summary>
        public List<string> Port_Parameters(Interface_Business_ZENMETRO Product, bool Scan)
        {
            List<string> Values = new List<string>();
            foreach (string Name in Product.List_Services(Scan))
            {
                Values.Add(Name);
                if (Name == "PORT_NAME")
                {
                    // The port is given as its index in the product's port list; -1 if the device
                    // is not listed.
                    Values.Add(Product.Service_Values(Name).IndexOf(Port).ToString());
                }
                else if (Product.Service_Information(Name, Service_Information_Type.INIT_TYPE) == "Entier")
                {
                    // "Entier" services are passed as their current value, not as a list index.
                    Values.Add(Product.Service_Information(Name, Service_Information_Type.VALUE));
                }
                else
                {
                    // Other services use the index of their default in the value list, for example
                    // "2" for default "Even" in ["None", "Odd", "Even"]; a missing default gives
                    // -1, which Math.Max turns into 0.
                    Values.Add(Math.Max(0, Product.Service_Values(Name).IndexOf(Product.Service_Information(Name, Service_Information_Type.DEFAULT_VALUE))).ToString());
                }
            }
            return Values;
        }

        /// <summary>
        /// Wizard up to the connection, then the Finish page's global reading
        /// </summary>
        public Interface_Business_ZENMETRO Connect(string Family, bool Scan = true)
        {
            Interface_Business_ZENMETRO Product = Select(Family);
            Product.Setup_Port_Parameters(Port_Parameters(Product, Scan));
            Product.Product_Access();
            // Connect asserts the ready state itself, so a test that uses it fails here if access
            // fails.
            Assert.Equal(Status_Product_enum.PRODUCT_READY, Product.Get_Status());
            Product.Global_Function_Management(Product_Global_Operation.GLOBAL_REGISTERS_READING);
            Wait_Idle(Product);
            return Product;
        }

        public static void Wait_Idle(Interface_Business_ZENMETRO Product)
        {
            // Waits up to 300 × 50 ms (15 s) for the queue of pending operations to reach "0"; on
            // timeout it returns without failing.
            for (int Wait = 0; Wait < 300 && Product.Description_Product(Product_Information_Type.OPERATION_TO_DO_COUNTER)[0] != "0"; Wait++)
            {
                Thread.Sleep(50);
            }
        }

        public static string Receive(Interface_Business_ZENMETRO Product)
        {
            string Received = "";
            // Polls up to 100 × 20 ms (2 s) and returns the first non-empty read, or "" if nothing
            // came.
            for (int Wait = 0; Wait < 100 && Received == ""; Wait++)
            {
                Received = Product.Receive_Data();
                Thread.Sleep(20);
            }
            return Received;
        }
        #endregion

        private static string Find_Root(string Folder)
        {
            // TrimEnd('/') makes GetDirectoryName go up one level even when the path ends with a
            // slash. If no folder up to the filesystem root holds "stubs", GetDirectoryName
            // returns null and Path.Combine throws.
            return Directory.Exists(Path.Combine(Folder, "stubs")) ? Folder : Find_Root(Path.GetDirectoryName(Folder.TrimEnd('/')));
        }
    }
}
