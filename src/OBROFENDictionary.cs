using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using MiniJSON;

[Serializable]
public class OBROFENDictionary : Dictionary<string,object>, ISerializable, IXmlSerializable
{
    /// <summary>
    /// This is used when we need to save/load particular pieces of data within the dictionary. 
    /// The current key will always be used as a prefix to any value we save or load to/from the dictionary 
    /// </summary>
    public string m_currentKey = string.Empty;

    public Stack<string> m_lastKeys = new Stack<string>();

    public OBROFENDictionary() : base() {}
    public OBROFENDictionary(IDictionary<string, object> dictionary) : base (dictionary) {}
    public OBROFENDictionary(IEqualityComparer<string> comparer) : base(comparer) {}
    public OBROFENDictionary(int capacity) : base(capacity) {}
    public OBROFENDictionary(IDictionary<string, object> dictionary, IEqualityComparer<string> comparer) : base (dictionary, comparer) {}
    public OBROFENDictionary(int capacity, IEqualityComparer<string> comparer) : base(capacity, comparer) {}

    /// <summary>
    /// Serialization constructor
    /// </summary>
    protected OBROFENDictionary(SerializationInfo info, StreamingContext context)
    {
        string json = info.GetValue("json", typeof(string)) as string;
        if (json == null)
            return;

        Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
        if (dict == null)
            return;

        foreach (KeyValuePair<string,object> pair in dict)
        {
            Add(pair.Key, pair.Value);
        }
    }

    /// <summary>
    /// Serialization implementation
    /// </summary>
    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        foreach (KeyValuePair<string,object> pair in this)
        {
            dict.Add(pair.Key, pair.Value);
        }
        string jsonString = Json.Serialize(dict);
        info.AddValue("json", jsonString, jsonString.GetType());
    }

    XmlSchema IXmlSerializable.GetSchema()
    {
        return null;
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
        //Serializer to use for key
        XmlSerializer keySerializer = new XmlSerializer(typeof(string));

        //Serializer to use for values
        XmlSerializer valueSerializer = new XmlSerializer(typeof(object));
 
        //Write out the root element for our serialized object
        writer.WriteStartElement("OBROFENDictionary");

        //Loop through our dictionary and serialze each entry into XML
        foreach (KeyValuePair<string,object> pair in this)
        {
            //Write out the start of the entry
            writer.WriteStartElement("entry");

            //Write out the key
            writer.WriteStartElement("key");
            keySerializer.Serialize(writer, pair.Key);
            writer.WriteEndElement();

            //Write out the value
            writer.WriteStartElement("value");
            valueSerializer.Serialize(writer, pair.Value);
            writer.WriteEndElement();

            //Write out the end of the entry
            writer.WriteEndElement();
        }

        //Write out the end of root node
        writer.WriteEndElement();
    }

    void IXmlSerializable.ReadXml(XmlReader reader)
    {
        //Return early if we have nothing to read
        if (reader.IsEmptyElement)
            return;

        //Read in the first element
        if (!reader.Read())
            throw new XmlException("Error reading XML in OBROFENDictionary");

        //Deserializers to use for key and value
        XmlSerializer keySerializer = new XmlSerializer(typeof(string));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(object));

        //Read in our root element
        reader.MoveToContent();
        bool emptyRoot = reader.IsEmptyElement;
        reader.ReadStartElement("OBROFENDictionary");

        //Continue until we've read our all our elements
        while (reader.NodeType != XmlNodeType.EndElement)
        {
            //Read in the start of our entry
            reader.ReadStartElement("entry");

            //Read the key
            reader.ReadStartElement("key");
            string key = (string)keySerializer.Deserialize(reader);
            reader.ReadEndElement();

            //Read the value
            reader.ReadStartElement("value");
            object value = valueSerializer.Deserialize(reader);
            reader.ReadEndElement();

            //Read the end of our entry
            reader.ReadEndElement();

            //Add the kvp to our dictionary
            Add(key, value);

            //Continue
            reader.MoveToContent();
        }

        //Read in the end of our root element
        if (!emptyRoot)
            reader.ReadEndElement();

        //Read in the end of the enclosing element
        reader.ReadEndElement();
    }

    public void Push(string key, int index)
    {
        string keyname = string.Empty;
        if (index >= 0)
        {
            keyname = string.Format("{0}[{1}]", key, index);
        }
        else
        {
            keyname = string.Format("{0}", key);
        }

        if(m_lastKeys.Count == 0)
        {    
            m_currentKey = keyname;
            m_lastKeys.Push(keyname);
        }
        else
        {
            m_currentKey += "." + keyname;
            m_lastKeys.Push("." + keyname);
        }
    }

    public void Pop()
    {
        string key = m_lastKeys.Pop();
        m_currentKey = m_currentKey.Replace(key, string.Empty);
    }

    /// <summary>
    /// Prepend the current key to our save/load key
    /// </summary>
    public void SetValue(string myKey, object value)
    {
        string key = m_currentKey + "." + myKey;
        if (!ContainsKey(key))
            Add(key, value);
        else
            this[key] = value;
    }

    /// <summary>
    /// Prepend the current key to our save/load key
    /// </summary>
    public TType GetValue<TType>(string key, TType defaultValue)
    {
        string myKey = m_currentKey + "." + key;
        Type valueType = typeof(TType);

        try
        {
            if (ContainsKey(myKey))
            {
                return (TType)this[myKey];
            }
        }
        catch (InvalidCastException)
        {
            // A value read back from JSON is a long or a double: convert it to the type asked for.
            Type thisType = this[myKey].GetType();
            return (TType)Convert.ChangeType(this[myKey], valueType);
        }
        return defaultValue;
    }
}
