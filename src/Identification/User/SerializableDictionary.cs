/*
 * A Dictionary that works with XmlSerializer through IXmlSerializable. Each pair is written as an
 * item element holding key and value children, and each part is serialized with an XmlSerializer
 * for its own type. ReadXml reads the same layout back, so both methods must agree on element
 * names and nesting. WriteXml emits only the items, because the enclosing element is written by
 * the caller, whereas ReadXml has to read past that element itself.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace VALRELIO.Services.Identification.User
{
    /// <summary>
    /// 可Xml序列化的字典
    /// </summary>
    /// <typeparam name="TKey">键类型</typeparam>
    /// <typeparam name="TValue">值类型</typeparam>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// 获取架构，无架构
        /// </summary>
        /// <returns>null</returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// 从Xml读取各项
        /// </summary>
        /// <param name="reader">Xml读取器</param>
        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            // An empty element such as <UserDetails /> has no end tag. Reading it once and
            // returning stops the reader from consuming the next sibling.
            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (isEmpty)
            {
                return;
            }

            // Loops until the wrapper's end tag. Each item gives one Add, which throws if a key
            // repeats in the XML.
            while (reader.MoveToContent() != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                Add(key, value);
            }
            // Consumes the wrapper's end tag, leaving the reader just after this element, as
            // XmlSerializer expects.
            reader.ReadEndElement();
        }

        /// <summary>
        /// 将各项写为Xml
        /// </summary>
        /// <param name="writer">Xml写入器</param>
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
