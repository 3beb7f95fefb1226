using System.Xml.Serialization;

namespace Business_Layer_ZENMETRO
{
    /// <summary>
    /// This class is used as a workaround to xmlserialize a dictionary.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class XmlDictionaryEntry<TKey, TValue>
    {
        /// <summary>
        /// This variable store the reference value command
        /// </summary>
        public TKey Reference { get; set; }
        /// <summary>
        /// This value store the value description for the command
        /// </summary>
        public TValue Value_Description { get; set; }
    }
}
