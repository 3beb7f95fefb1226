using System;
using System.Threading;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ControlPersoLibrary;
using Business_Layer_ZENMETRO;

namespace Logiciel_ZENMETRO_IHM
{
    /// <summary>
    /// Correspond à l'instanciation d'une commande sur un registre GPIO de la carte ZENMETRO. Les commandes peuvent être de quatre types : 
    /// -Entier (NumericUpDown)
    /// -Liste (ComboBox)
    /// -Texte (TextBox)
    /// -Hexadecimal (NumericUpDownHexa)
    /// </summary>
    public partial class Command_Register : UserControl
    {
        /// <summary>
        /// Représente le type du registre sur lequel porte la commande
        /// </summary>
        #region string registerType

        private string _Register_Type;

        #endregion
        /// <summary>
        /// Variable de type string qui contient le nom du registre sur lequel porte la commande
        /// </summary>
        #region string registerName

        public  string Register_Name
        {
            get;
            private set;
        }

        #endregion
        /// <summary>
        /// Représente le type de la commande. Le setter est accéssible en lecture et en écriture
        /// </summary>
        #region enum Ctrl_Type
        
        public string Register_Type
        {
            get
            {
                return _Register_Type;
            }
            set
            {
                // Each assignment adds another control to row 1 of LayoutRoot, and none is
                // removed.
                Initialize_Type(value);
            }
        }
        

        #endregion
        /// <summary>
        /// Représente l'objet de type Business_Layer_ZENMETRO utilisé pour récupérer les informations
        /// </summary>
        #region object Owner

        private Business_Layer_ZENMETRO.Interface_Business_ZENMETRO _Product_Management;

        #endregion
        /// <summary>
        /// Représente le label de la commande
        /// </summary>
        #region string myLabel

        public string Label
        {
            get
            {
                return Register_Label_Display.Text;
            }
            set
            {
                Register_Label_Display.Text = value;
            }
        }

        #endregion
        /// <summary>
        /// Variable de type string représentant la description de la commande
        /// </summary>
        #region string myDescription

        private string _Description;
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                // Null, empty or single-space values are ignored, keeping the previous description
                // and tooltip. The tooltip text wraps at 320 pixels.
                if ((value != null) && (value != "") && (value != " "))
                {
                    _Description = value;
                    TextBlock Description = new TextBlock();
                    Description.MaxWidth = 320;
                    Description.IsEnabled = false;
                    Description.TextWrapping = System.Windows.TextWrapping.Wrap;
                    Description.Text = value;
                    this.ToolTip = Description;
                }
            }
        }

        #endregion
        /// <summary>
        /// Booléen qui indique si la commande est accessible en lecture seule ou non
        /// </summary>
        #region bool myIsOnlyRead

        private bool _IsOnlyRead;
        /// <summary>
        /// Représente si la commande porte sur un registre en lecture seule
        /// </summary>
        public bool IsOnlyRead
        {
            get
            {
                return _IsOnlyRead;
            }
            set
            {
                _IsOnlyRead = value;
                // All four controls are switched, not only the one that is displayed.
                _NumericUpDownBox.IsEnabled = !_IsOnlyRead;
                _NumericUpDownHexaBox.IsEnabled = !_IsOnlyRead;
                _TextBox.IsEnabled = !_IsOnlyRead;
                _ListeBox.IsEnabled = !_IsOnlyRead;
            }
        }
        #endregion
        /// <summary>
        /// Variable représentant la valeur actuelle (affichée dans le contrôle).
        /// </summary>
        #region string myValue

        public string Value
        {
            // The text depends on the type. Entier gives a whole number, rounded by
            // Convert.ToInt64. Liste gives the selected index, not the item text. Hexadecimal
            // gives uppercase hex with no prefix, so 255 gives "FF". Texte gives the raw text. Any
            // other type gives "".
            get
            {
                switch (_Register_Type)
                {
                    case "Entier":
                        return Convert.ToInt64(_NumericUpDownBox.Value).ToString();
                    case "Liste":
                        return _ListeBox.SelectedIndex.ToString();
                    case "Hexadecimal":
                        return _NumericUpDownHexaBox.Value.ToString("X");
                    case "Texte":
                        return _TextBox.Text;
                    default:
                        return "";
                }
            }
            set
            {
                switch (_Register_Type)
                {
                    // The setter does not mirror the getter. Liste matches the item text and falls
                    // back to the first item when there is no match. Hexadecimal parses the string
                    // as a decimal number, so "255" is accepted.
                    case "Entier":
                        _NumericUpDownBox.Value = Convert.ToDecimal(value);
                        break;
                    case "Liste":
                        if (_ListeBox.Items.IndexOf(value) != -1)
                        {
                            _ListeBox.SelectedIndex = _ListeBox.Items.IndexOf(value);
                        }
                        else
                        {
                            _ListeBox.SelectedIndex = 0;
                        }
                        break;
                    case "Hexadecimal":
                        _NumericUpDownHexaBox.Value = Convert.ToInt64(value);
                        break;
                    case "Texte":
                        _TextBox.Text = value;
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
        /*Seulement pour le NumericUpDown*/
        #region long myMaxValue
        /// <summary>
        /// Variable de type long représentant la valeur maximale admissible pour l'entier affiché dans le contrôle
        /// Seulement pour les Entier et hexadecimal
        /// </summary>
        private long _MaxValue;
        public long MaxValue
        {
            get
            {
                return this._MaxValue;
            }
            set
            {
                this._MaxValue = value;
                // Both numeric controls receive the limit whatever the register type is.
                _NumericUpDownBox.Maximum = value;
                _NumericUpDownHexaBox.Maximum = value;
            }
        }

        #endregion
        /*Seulement pour le NumericUpDown*/
        #region long MinValue

        private long _MinValue;
        /// <summary>
        /// Variable de type long représentant la valeur minimale admissible pour l'entier affiché dans le contrôle
        /// Seulement pour les Entier et hexadecimal
        /// </summary>
        public long MinValue
        {
            get
            {
                return this._MinValue;
            }
            set
            {
                this._MinValue = value;
                _NumericUpDownBox.Minimum = value;
                _NumericUpDownHexaBox.Minimum = value;
            }
        }
        #endregion
        /*Seulement pour le ComboBox*/
        #region List<string> myListValue

        private List<string> _Display_Values;
        /// <summary>
        /// Variable de type List&lt;string&gt; correspondant au différent choix possible pour l'item de type liste, Seulement pour le type Liste
        /// </summary>
        public List<string> Display_Values
        {
            get
            {
                return this._Display_Values;
            }
            set
            {
                this._Display_Values = value;
                _ListeBox.ItemsSource = _Display_Values;
                _ListeBox.SelectedItem = 0;
            }
        }
        #endregion
        /*Seulement pour les TextBox et l'hexadecimal*/
        #region int32 myTextMaxLength

        private int _Text_Max_Length;
        /// <summary>
        /// Variable de type int correspondant au nombre max de caractère autorisé dans une TextBox, ou au nombre de chiffres pour le type Hexadecimal.
        /// </summary>
        public int Text_Max_Length
        {
            get
            {
                return _Text_Max_Length;
            }
            set
            {
                _Text_Max_Length = value;
                // The same length is the digit count for Hexadecimal and the character limit for
                // Texte.
                _NumericUpDownHexaBox.NbDigits = value;
                _TextBox.MaxLength = value;
            }
        }
        #endregion
        /*Seulement pour les TextBox*/
        #region string myRegularExpression

        private string _Regular_Expression;
        /// <summary>
        /// Variable de type string correspondant à la Regular Expression attenante à un formatage de la textBox. Seulement pour le type Texte.
        /// </summary>
        public string Regular_Expression
        {
            get
            {
                return _Regular_Expression;
            }
            set
            {
                _Regular_Expression = value;
            }
        }
        #endregion

        /*Les contrôles associés aux différents affichages possibles dans la commande*/
        #region NumericUpDown myNumericUpDown, NumericUpDownHexa myNumericUpDownHexa, ComboBox myListeBox, TextBox myTextBox

        private NumericUpDown _NumericUpDownBox = new NumericUpDown
        {
            Margin = new Thickness(0, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
            Height = 25,
            Width = 130
        }; 

        /// <summary>
        /// All four controls exist in every instance, but Initialize_Type adds only the one
        /// matching the type.
        /// </summary>
        private NumericUpDownHexa _NumericUpDownHexaBox = new NumericUpDownHexa
        {
            Margin = new Thickness(0, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = System.Windows.VerticalAlignment.Center,
            Height = 25,
            Width = 130
        }; 

        private ComboBox _ListeBox = new ComboBox
        {
            Margin = new Thickness(0, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
            SelectedIndex = 0,
            Height = 25,
            Width = 130,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            FontSize = 12
        };

        private TextBox _TextBox = new TextBox
        {
            Margin = new Thickness(0, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
            TextAlignment = System.Windows.TextAlignment.Center,
            MinHeight = 25,
            Width = 130,
            TextWrapping = System.Windows.TextWrapping.Wrap
        }; 

        #endregion
        #region Constructor
        /// <summary>
        /// Constructeur par défault de la classe Commande
        /// </summary>
        public Command_Register()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Constructeur basique sans lien avec la couche métier de la commande.
        /// </summary>
        /// <param name="RegisterName">Registre sur lequel est branché le contrôle</param>
        public Command_Register(string RegisterName)
        {
            // This constructor reads no register and starts no refresh thread. The caller sets the
            // type and the other properties.
            this.InitializeComponent();
            Register_Label_Display.FontSize = 14;
            _ListeBox.FontSize = 14;
            this.Register_Name = RegisterName;
        }

        /// <summary>
        /// Constructeur avec gestion couche métier et registre source
        /// </summary>
        /// <param name="RegisterName">Registre sur lequel est branché le contrôle</param>
        /// <param name="Product_Management">Couche métier</param>
        public Command_Register(string RegisterName, Interface_Business_ZENMETRO Product_Management)
        {
            this.InitializeComponent();
            Register_Name = RegisterName;
            _Product_Management = Product_Management;
            // The order matters. Get_Owner_Informations sets the type that Read_Current_Value
            // switches on, and the first read completes before polling starts. As a background
            // thread, the refresher does not keep the process alive.
            Get_Owner_Informations();
            Read_Current_Value();
            Refresh_Thread = new Thread(Thread_Actualization) { IsBackground = true };
            Refresh_Thread.Start();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize the display of the Command : Displaying User Widget corresponding to the type specified in the length
        /// </summary>
        /// <param name="Register_Type">Type of the command to create</param>
        private void Initialize_Type(string Register_Type)
        {
            // An unknown type is still stored but adds no control. Value then reads "" and writes
            // nothing.
            this._Register_Type = Register_Type;
            switch (Register_Type)
            {
                case "Entier":
                    this.LayoutRoot.Children.Add(_NumericUpDownBox);
                    Grid.SetRow(_NumericUpDownBox, 1);
                    break;
                case "Texte":
                    this.LayoutRoot.Children.Add(_TextBox);
                    Grid.SetRow(_TextBox, 1);
                    break;
                case "Liste":
                    this.LayoutRoot.Children.Add(_ListeBox);
                    Grid.SetRow(_ListeBox, 1);
                    break;
                case "Hexadecimal":
                    this.LayoutRoot.Children.Add(_NumericUpDownHexaBox);
                    Grid.SetRow(_NumericUpDownHexaBox, 1);
                    break;
            }
        }
        /// <summary>
        /// Retrieve the Informations about the associated register thanks to the Business_Layer_ZENMETRO
        /// </summary>
        private void Get_Owner_Informations()
        {
            // The type must be set before the switch below, which tests _Register_Type.
            Register_Type = _Product_Management.Service_Information(Register_Name, Service_Information_Type.TYPE);
            Label = _Product_Management.Service_Information(Register_Name, Service_Information_Type.LABEL);
            Description = _Product_Management.Service_Information(Register_Name, Service_Information_Type.DESCRIPTION);
            // EDITABLE is parsed as a boolean, and read-only is its negation.
            IsOnlyRead = !Convert.ToBoolean(_Product_Management.Service_Information(Register_Name, Service_Information_Type.EDITABLE));
            switch (_Register_Type)
            {
                // Layout of Service_Values: Hexadecimal is [min, max, digits], Entier is [min,
                // max], Liste is the display items, and Texte is [max length] or [max length,
                // pattern]. The pattern handler is attached only in the two-element case.
                case "Hexadecimal":
                    this.MinValue = Convert.ToInt64(_Product_Management.Service_Values(Register_Name)[0]);
                    this.MaxValue = Convert.ToInt64(_Product_Management.Service_Values(Register_Name)[1]);
                    this.Text_Max_Length = Convert.ToInt32(_Product_Management.Service_Values(Register_Name)[2]);
                    break;
                case "Entier":
                    this.MinValue = Convert.ToInt64(_Product_Management.Service_Values(Register_Name)[0]);
                    this.MaxValue = Convert.ToInt64(_Product_Management.Service_Values(Register_Name)[1]);
                    break;
                case "Liste":
                    this.Display_Values = _Product_Management.Service_Values(Register_Name);
                    break;
                case "Texte":
                    if (_Product_Management.Service_Values(Register_Name).Count == 1)
                    {
                        this.Text_Max_Length = Convert.ToInt32(_Product_Management.Service_Values(Register_Name)[0]);
                    }
                    else if (_Product_Management.Service_Values(Register_Name).Count == 2)
                    {
                        this.Text_Max_Length = Convert.ToInt32(_Product_Management.Service_Values(Register_Name)[0]);
                        this.Regular_Expression = _Product_Management.Service_Values(Register_Name)[1];
                        _TextBox.TextChanged += Handler_Text_Changed;
                    }
                    break;
            }
        }

        /// <summary>
        /// Reading the current value of the register and display it 
        /// </summary>
        public void Read_Current_Value()
        {
            // Send handlers are detached while values are written and reattached afterwards.
            // Without this, setting SelectedIndex on the list would raise SelectionChanged and
            // write the value just read back to the register.
            Remove_Event_Send_Value();

            switch (_Register_Type)
            {
                case "Hexadecimal":
                    try
                    {
                        // If a numeric read fails, the previously shown value stays.
                        _NumericUpDownHexaBox.Value = Convert.ToInt64(_Product_Management.Read_Register_Value(Register_Name));
                    }
                    catch { }
                    break;

                case "Entier":
                    try
                    {
                        _NumericUpDownBox.Value = Convert.ToInt64(_Product_Management.Read_Register_Value(Register_Name));
                    }
                    catch { }
                    break;

                case "Liste":
                    try
                    {
                        // The read value is taken as an item index. Any failure selects the first
                        // item.
                        _ListeBox.SelectedIndex = Convert.ToInt16(_Product_Management.Read_Register_Value(Register_Name));
                    }
                    catch
                    {
                        _ListeBox.SelectedIndex = 0;
                    }
                    break;

                case "Texte":
                    try
                    {
                        _TextBox.Text = _Product_Management.Read_Register_Value(Register_Name);
                    }
                    catch
                    {
                        _TextBox.Text = "";
                    }
                    break;
            }

            Add_Event_Send_Value();
        }

        /// <summary>
        /// Sending the current value of the command to the register
        /// </summary>
        private void Handler_Send_Value(object sender, RoutedEventArgs Args)
        {
            // The register receives one string. For Liste this is the selected index.
            _Product_Management.Setup_Service_Value(Register_Name, new List<string>() { Value });
        }

        /// <summary>
        /// Attachs Display Update Event
        /// </summary>
        public void Add_Event_Send_Value()
        {
            // Numeric and text controls send when they lose focus, but the list sends on every
            // selection change. Each call adds another subscription, so it must be paired with
            // Remove_Event_Send_Value.
            switch (_Register_Type)
            {
                case "Hexadecimal":
                    this._NumericUpDownHexaBox.LostFocus += Handler_Send_Value;
                    break;
                case "Entier":
                    this._NumericUpDownBox.LostFocus += Handler_Send_Value;
                    break;
                case "Liste":
                    this._ListeBox.SelectionChanged += Handler_Send_Value;
                    break;
                case "Texte":
                    this._TextBox.LostFocus += Handler_Send_Value;
                    break;
            }
        }
        /// <summary>
        /// Removes Display Update Event
        /// </summary>
        public void Remove_Event_Send_Value()
        {
            switch (_Register_Type)
            {
                case "Hexadecimal":
                    this._NumericUpDownHexaBox.LostFocus -= Handler_Send_Value;
                    break;
                case "Entier":
                    this._NumericUpDownBox.LostFocus -= Handler_Send_Value;
                    break;
                case "Liste":
                    this._ListeBox.SelectionChanged -= Handler_Send_Value;
                    break;
                case "Texte":
                    this._TextBox.LostFocus -= Handler_Send_Value;
                    break;
            }
        }

        /// <summary>
        /// Permits to check with a regular expression this is a good input
        /// </summary>
        private void Handler_Text_Changed(object sender, TextChangedEventArgs Args)
        {
            if (_Regular_Expression != null)
            {
                // The pattern lists what to delete, not what to accept: every match is removed.
                // For example, "[^0-9]" turns "a1b2" into "12".
                _TextBox.Text = System.Text.RegularExpressions.Regex.Replace(_TextBox.Text,_Regular_Expression,"");
                // The caret is placed at the end after the text is replaced.
                _TextBox.CaretIndex = _TextBox.Text.Length;
            }
        }
        #endregion

        #region Refreshment

        private System.Threading.Thread Refresh_Thread;

        private delegate void Read_Delegate();

        /// <summary>
        /// Reload Thread that checks the write permission, if not, reloads the display.
        /// </summary>
        private void Thread_Actualization()
        {
            // This polls every 20 ms with no exit condition. Whenever
            // Get_Register_Actualization_Status returns false, it rereads the register on the UI
            // thread through a blocking Invoke at Background priority.
            while(true)
            {
                System.Threading.Thread.Sleep(20);
                if(!_Product_Management.Get_Register_Actualization_Status(Register_Name))
                {
                    this.Dispatcher.Invoke(new Read_Delegate(Read_Current_Value), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
        }

        /// <summary>
        /// Stop the refreshment...
        /// </summary>
        public void Stop_Refreshment()
        {
            // Refresh_Thread is assigned only by the constructor that takes the business layer.
            if(Refresh_Thread.IsAlive)
            {
                Refresh_Thread.Abort();
            }
        }

        #endregion
    }
}
