/*
 * Keeps four collections: received mail keyed by id, mail currently being sent, mail waiting to be
 * retried, and ids still to delete on the server. When spectator mode is off and the player is
 * logged in with Facebook, it polls for mail every 300 seconds and retries failed sends every 60.
 * Fetched mails are stored, announced through OnMailReceived and queued for server deletion. An id
 * leaves the delete list only after the server confirms. All four collections persist through save
 * and load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mailbox : MonoBehaviour, ISavable
{
    /// <summary>
    /// Static, so one handler is shared by all mailboxes.
    /// </summary>
    public static Action<Mailbox> OnMailReceived;

    /// <summary>
    /// Maps mail id to Mail. GetMails and ConsumeMails remove entries.
    /// </summary>
    private Hashtable m_receivedMails = new Hashtable();
    private ArrayList m_mailsSent = new ArrayList();
    private ArrayList m_pendingMailsToSend = new ArrayList();
    /// <summary>
    /// Ids of received mails not yet confirmed deleted on the server. They are saved so that
    /// deletion is retried after a reload.
    /// </summary>
    private ArrayList m_mailToDelete = new ArrayList();

    public void Awake()
    {
        if(!SocialManager.Instance.IsSpectatorMode && SocialManager.Instance.LoggedInWithFacebookAccount)
        {
            // A first delay of 0 runs both tasks immediately.
            InvokeRepeating("CheckMails", 0.0f, 300.0f);
            InvokeRepeating("ResendPendingMails", 0.0f, 60.0f);
        }
    }

    public void Initialise()
    {
        // Retries the deletions loaded from the save.
        DeleteMails((string[])m_mailToDelete.ToArray(typeof(string)));
    }

    public void ConsumeMails(List<Mail> mails)
    {
        foreach (Mail mail in mails)
        {
            m_receivedMails.Remove(mail.Id);
        }
    }

    public void DeleteMails(string[] mails)
    {
        // Skips the request when there is nothing to delete. On success only the ids in this array
        // are removed, so ids added to the list in the meantime wait for the next call.
        if(mails != null && mails.Length > 0)
            RaidersServer.instance.DeleteMail(SerializeMailIds(mails), (success) =>
            {
                if (success)
                {
                    for (int i = 0; i < mails.Length; ++i)
                    {
                        m_mailToDelete.Remove(mails[i]);
                    }
                }
            });
    }

    public void CheckMails()
    {
        if (RaidersServer.instance.Connected)
        {
            RaidersServer.instance.CheckMails((messages) =>
            {
                if (messages != null)
                {
                    for (int i = 0; i < messages.Length; i++)
                    {
                        Mail mail = CreateMailFromType(messages[i]);
                        if(mail != null)
                        {
                            // A mail id already held is neither re-added nor queued again for
                            // deletion. Types that CreateMailFromType rejects yield null and are
                            // ignored.
                            if (!m_receivedMails.ContainsKey(messages[i].id))
                            {
                                m_receivedMails.Add(messages[i].id, mail);
                                m_mailToDelete.Add(messages[i].id);
                            }
                        }
                    }

                    // Fires whenever the server returned any message, even if every one was a
                    // duplicate or rejected.
                    if (messages.Length > 0 && OnMailReceived != null)
                    {
                        OnMailReceived(this);
                    }

                    // Requests deletion of every id still listed, including ids left over from
                    // earlier rounds.
                    DeleteMails((string[])m_mailToDelete.ToArray(typeof(string)));
                }
            });
        }
    }

    /// <summary>
    /// Returns at most one mail per sender for the given type. For type None the sender must also
    /// be in the Facebook friend list. Every other matching mail is removed from the store. For
    /// example, with two None mails from friend A and one from non-friend B, one of A's mails is
    /// returned, and A's other mail and B's mail are removed. The returned mails stay stored until
    /// the caller consumes them.
    /// </summary>
    public List<Mail> GetMails(MailType type)
    {
        List<Mail> unseenMails = new List<Mail>();
        List<Mail> seenMails = new List<Mail>();
        foreach (string mailKey in m_receivedMails.Keys)
        {
            Mail mail = m_receivedMails[mailKey] as Mail;
            if (mail.MailType == type)
            {
                if(seenMails.Find(x => x.From == mail.From) == null)
                {
                    // mails with a type of None are gifts and everything else is treeVisit
                    if(type != MailType.None)
                    {
                        seenMails.Add(mail);
                    }
                    else
                    {
                        // if this is a gift type mail, only display it if the sender is in our friends list
                        FacebookFriend mailedFriend = SocialManager.Instance.FacebookFriends.Find(x => mail.From == x.UserId);
                        if (mailedFriend != null)
                        {
                            seenMails.Add(mail);
                        }
                        else
                        {
                            unseenMails.Add(mail);
                        }
                    }
                }
                else
                {
                    unseenMails.Add(mail);
                }
            }
        }

        // Removing after the loop avoids changing the hashtable while its keys are being
        // enumerated.
        ConsumeMails(unseenMails);

        return seenMails;
    }

    public void SendMail(Mail mail)
    {
        // The mail stays in m_mailsSent while the request is open, so a save made meanwhile still
        // includes it.
        m_mailsSent.Add(mail);
        Hashtable mailBody = mail.Body != null ? mail.Body : new Hashtable();
        RaidersServer.instance.SendMail(mail.To, mail.MailType.ToString(), mailBody, (status) =>
        {
            m_mailsSent.Remove(mail);
            // A status of 0 queues the mail for the next retry pass. Any other status drops it.
            if (status == 0)
            {
                m_pendingMailsToSend.Add(mail);
            }
        });
    }

    /// <summary>
    /// Resends every queued mail, then empties the queue. A mail that fails again is queued by its
    /// SendMail callback.
    /// </summary>
    private void ResendPendingMails()
    {
        for (int i = 0; i < m_pendingMailsToSend.Count; i++)
        {
            SendMail(m_pendingMailsToSend[i] as Mail);
        }
        m_pendingMailsToSend.Clear();
    }

    private string SerializeMailIds(Mail[] mails)
    {
        if (mails == null || mails.Length <= 0)
        {
            return string.Empty;
        }

        string serializedIds = mails[0].Id.ToString();
        for (int i = 1; i < mails.Length; ++i)
        {
            serializedIds = serializedIds + "," + mails[i].Id.ToString();
        }
        return serializedIds;
    }

    /// <summary>
    /// Joins ids with commas, so {"a","b","c"} gives "a,b,c". A null or empty array gives "".
    /// </summary>
    private string SerializeMailIds(string[] mails)
    {
        if (mails == null || mails.Length <= 0)
        {
            return string.Empty;
        }

        string serializedIds = mails[0].ToString();
        for (int i = 1; i < mails.Length; ++i)
        {
            serializedIds = serializedIds + "," + mails[i].ToString();
        }
        return serializedIds;
    }

    private ArrayList DeserializeMailIds(string ids)
    {
        // Reverses the join: "a,b" gives ["a","b"], and "" gives an empty list.
        return ids != string.Empty ? new ArrayList(ids.Split(',')) : new ArrayList();
    }

    public string Key
    {
        get { return "MailBox"; }
    }

    public void WriteSaveData(string key, int index)//Save game
    {
        OBROFENSaveData.Dico.Push(key, index);

        OBROFENSaveData.Dico.SetValue("mailToDelete", SerializeMailIds((string[])m_mailToDelete.ToArray(typeof(string))));
        // Queued and in-flight mails are saved together as one pending block, queued ones first,
        // so in-flight mails are resent after a load.
        OBROFENSaveData.Dico.SetValue("pendingMailCount", m_pendingMailsToSend.Count + m_mailsSent.Count);

        for (int i = 0; i < m_pendingMailsToSend.Count; ++i)
        {
            Mail mail = m_pendingMailsToSend[i] as Mail;
            
            // Each entry's type is written in its own scope at the same key and index the mail
            // then uses, so loading can read the type first and build the matching Mail.
            OBROFENSaveData.Dico.Push(Key, i);
            OBROFENSaveData.Dico.SetValue("Type", (int)mail.MailType);
            OBROFENSaveData.Dico.Pop();

            mail.WriteSaveData(Key, i);
        }

        for (int i = m_pendingMailsToSend.Count; i < m_pendingMailsToSend.Count + m_mailsSent.Count; ++i)
        {
            Mail mail = m_mailsSent[i - m_pendingMailsToSend.Count] as Mail;
            
            OBROFENSaveData.Dico.Push(Key, i);
            OBROFENSaveData.Dico.SetValue("Type", (int)mail.MailType);
            OBROFENSaveData.Dico.Pop();

            mail.WriteSaveData(Key, i);
        }

        OBROFENSaveData.Dico.SetValue("receivedMailCount", m_receivedMails.Count);

        int mailIndex = 0;
        foreach (string mailKey in m_receivedMails.Keys)
        {
            Mail mail = m_receivedMails[mailKey] as Mail;

            OBROFENSaveData.Dico.Push(Key, mailIndex);
            OBROFENSaveData.Dico.SetValue("Type", (int)mail.MailType);
            OBROFENSaveData.Dico.Pop();

            mail.WriteSaveData(Key, mailIndex);
            mailIndex++;
        }

        OBROFENSaveData.Dico.Pop();
    }

    public void ReadSaveData(string key, int index) // Load game
    {
        OBROFENSaveData.Dico.Push(key, index);

        m_mailToDelete = DeserializeMailIds(OBROFENSaveData.Dico.GetValue<string>("mailToDelete", string.Empty));

        int pendingMailCount = OBROFENSaveData.Dico.GetValue<int>("pendingMailCount", 0);
        for (int i = 0; i < pendingMailCount; ++i)
        {
            OBROFENSaveData.Dico.Push(Key, i);
            // A missing type reads as 0.
            MailType type = (MailType) OBROFENSaveData.Dico.GetValue<int>("Type", 0);
            OBROFENSaveData.Dico.Pop();

            // The placeholder fields are overwritten by ReadSaveData. An unsupported type is
            // skipped.
            Mail mail = CreateMailFromType(string.Empty, type, string.Empty, string.Empty, string.Empty, null);
            if (mail == null)
            {
                continue;
            }
            mail.ReadSaveData(Key, i);

            m_pendingMailsToSend.Add(mail);
        }

        int receivedMailCount = OBROFENSaveData.Dico.GetValue<int>("receivedMailCount", 0);
        for (int i = 0; i < receivedMailCount; ++i)
        {
            OBROFENSaveData.Dico.Push(Key, i);
            MailType type = (MailType) OBROFENSaveData.Dico.GetValue<int>("Type", 0);
            OBROFENSaveData.Dico.Pop();

            Mail mail = CreateMailFromType(string.Empty, type, string.Empty, string.Empty, string.Empty, null);
            if (mail == null)
            {
                continue;
            }
            mail.ReadSaveData(Key, i);

            // Hashtable.Add throws if the id is already present.
            m_receivedMails.Add(mail.Id, mail);
        }

        OBROFENSaveData.Dico.Pop();
    }

    /// <summary>
    /// Only None and TreeVisit produce a Mail; any other type returns null.
    /// </summary>
    private static Mail CreateMailFromType(string id, MailType type, string from, string to, string time, Hashtable body)
    {
        switch (type)
        {
            case MailType.None:
            case MailType.TreeVisit:
            {
                return new Mail(id, from, to, time, type, body);
            }
        }

        return null;
    }

    private static Mail CreateMailFromType(ServerMessage message)
    {
        // message.type must match a MailType name, or Enum.Parse throws.
        MailType type = (MailType)Enum.Parse(typeof(MailType), message.type);
        return CreateMailFromType(message.id, type, message.from, message.to, message.time, message.body);
    }
}
