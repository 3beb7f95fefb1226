/*
 * Holds the folder paths used by the business layer. A static constructor builds them once, on
 * first use, from the executing assembly's location. The folders sit beside the assembly, except
 * Main_Folder, which holds the assembly file path itself.
 */
using System.IO;

namespace Business_Layer_ZENMETRO
{
    /// <summary>
    /// This class contain Software Options
    /// </summary>
    public partial class Options_Class
    {
        #region Variables
        static public string Product_Description_Folder { get; private set; }
        static public string Product_Picture_Folder { get; private set; }
        static public string Iconic_Picture_Folder { get; private set; }
        static public string Main_Folder { get; private set; }
        #endregion
        
        #region Constructor
        static Options_Class()
        {
            string Assembly_Path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            Product_Description_Folder = Path.Combine(Path.GetDirectoryName(Assembly_Path), "Products");
            Product_Picture_Folder = Path.Combine(Path.GetDirectoryName(Assembly_Path), "Pictures");
            Iconic_Picture_Folder = Path.Combine(Product_Picture_Folder,"IconResources");
            Main_Folder = Assembly_Path;
        }
        #endregion
    }
}
