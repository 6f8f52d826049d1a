/*
 * Lets XmlSerializer write and read a Hashtable as a dictionary element holding item elements,
 * each with a key and a value. Keys and values are written with ToString and read back as strings,
 * so non-string entries return as their text.
 */
using System.Collections;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using TellaRix.HelperClasses;
using System.Security.Cryptography;

namespace TellaRix.HelperClasses
{    
    public class HashtableSerailizable : Hashtable, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // This steps past the wrapper element the serializer is positioned on, to reach the
            // dictionary element.
            reader.Read();
            reader.MoveToContent();
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement("dictionary");
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                string key = reader.ReadElementString("key");
                string value = reader.ReadElementString("value");
                reader.ReadEndElement();
                reader.MoveToContent();
                // A repeated key makes Hashtable.Add throw, which ends the read.
                this.Add(key, value);
            }
            // An empty dictionary element has no end tag of its own to consume.
            if (!isEmpty)
                reader.ReadEndElement();
            // The wrapper's end tag, so the serializer goes on with the next member.
            reader.ReadEndElement();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("dictionary");
            foreach (object key in this.Keys)
            {
                object value = this[key];
                writer.WriteStartElement("item");
                writer.WriteElementString("key", key.ToString());
                writer.WriteElementString("value", value.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
