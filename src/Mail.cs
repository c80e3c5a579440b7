/*
 * A message between players with an id, sender, recipient, time, type and a hashtable body. The
 * short constructor builds a new outgoing mail with a random GUID id, the current server user as
 * sender and an empty time. Save and load push a key-and-index scope on the shared save
 * dictionary, write or read the fields, then pop it. The body is stored as a JSON string.
 */
using System;
using System.Collections;
using JsonFx.Json;

public class Mail : ISavable
{
    private string m_id;
    private string m_from;
    private string m_time;
    private string m_to;
    private MailType m_type;
    private Hashtable m_body;

    /// <summary>
    /// Reads the sender id from the server instance at construction time.
    /// </summary>
    public Mail(string to, MailType type, Hashtable body) : this(Guid.NewGuid().ToString(), RaidersServer.instance.FacebookID, to, string.Empty, type, body)
    {
    }

    public Mail(string id, string from, string to, string time, MailType type, Hashtable body)
    {
        m_id = id;
        m_from = from;
        m_to = to;
        m_time = time;
        m_type = type;
        m_body = body;
    }

    public string Id
    {
        get { return m_id; }
        set { m_id = value;}
    }

    public string From
    {
        get { return m_from;}
    }

    public string To
    {
        get { return m_to;}
    }

    public MailType MailType
    {
        get { return m_type;}
    }

    public Hashtable Body
    {
        get { return m_body;}
    }

    public string Key
    {
        get { return "Mail"; }
    }

    public void WriteSaveData(string key, int index)//Save game
    {
        OBROFENSaveData.Dico.Push(key, index);

        OBROFENSaveData.Dico.SetValue("Id", m_id);
        OBROFENSaveData.Dico.SetValue("From", m_from);
        OBROFENSaveData.Dico.SetValue("To", m_to);
        OBROFENSaveData.Dico.SetValue("Time", m_time);
        OBROFENSaveData.Dico.SetValue("Body", JsonWriter.Serialize(Body));

        OBROFENSaveData.Dico.Pop();
    }

    public void ReadSaveData(string key, int index) // Load game
    {
        OBROFENSaveData.Dico.Push(key, index);

        // Missing fields keep their current values, except the body, which is always replaced.
        m_id = OBROFENSaveData.Dico.GetValue<string>("Id", m_id);
        m_from = OBROFENSaveData.Dico.GetValue<string>("From", m_from);
        m_to = OBROFENSaveData.Dico.GetValue<string>("To", m_to);
        m_time = OBROFENSaveData.Dico.GetValue<string>("Time", m_time);
        // A missing body is read as an empty string and passed to the JSON reader.
        m_body = JsonReader.Deserialize<Hashtable>(OBROFENSaveData.Dico.GetValue<string>("Body", string.Empty));
        
        OBROFENSaveData.Dico.Pop();
    }
}
