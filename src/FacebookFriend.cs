/*
 * Holds one friend's identity, game progress, and a profile picture and save file that are fetched
 * on demand. The picture and the save data each arrive through an asynchronous request. Each
 * completion handler stores the result, then invokes and clears a single pending callback.
 * SetGameInfo must run before DownloadSavedata, because DownloadSavedata requests the save
 * filename that SetGameInfo stores.
 */
using System;
using UnityEngine;

public class FacebookFriend
{
    private string m_id;
    private string m_name;
    private Texture2D m_picture;
    private int m_streak;
    private SavedFile m_savedFile;
    private string m_saveFilename;
    private bool m_isWaitingToDownloadPicture;
    private Action<FacebookFriend> m_onPictureDownloadedCallback;
    private Action<FacebookFriend> m_onSavedataLoaded;
    /// <summary>
    /// Stays -1 until SetGameInfo supplies a value.
    /// </summary>
    private int m_questProgress = -1;

    public FacebookFriend(string id, string name)
    {
        m_id = id;
        m_name = name;
        m_streak = 0;
    }

    public string UserId
    {
        get { return m_id;}
    }

    public string FacebookId
    {
        // Strips every "FB_" occurrence from the user id, so "FB_123" gives "123". The result is
        // the id sent with the profile image request.
        get { return m_id.Replace("FB_", string.Empty);}
    }

    public string Name
    {
        get { return m_name;}
    }

    public int QuestProgress
    {
        get { return m_questProgress; }
    }

    public int Streak
    {
        get { return m_streak; }
    }

    public Texture2D Picture
    {
        get { return m_picture; }
    }

    public SavedFile SavedFile
    {
        get { return m_savedFile; }
    }

    public void ClearSavedFile()
    {
        m_savedFile = null;
    }

    public void SetGameInfo(int questProgress, int streak, string saveFile)
    {
        m_questProgress = questProgress;
        m_streak = streak;
        m_saveFilename = saveFile;
    }

    #region Picture
    /// <summary>
    /// Calls back at once if a picture is cached. Otherwise it stores the callback, replacing any
    /// earlier one, and starts a download only if none is in flight, so repeated calls share one
    /// request.
    /// </summary>
    public void GetPicture(Action<FacebookFriend> onPictureDownloaded)
    {
        if (Picture != null)
        {
            onPictureDownloaded(this);
        }
        else
        {
            m_onPictureDownloadedCallback = onPictureDownloaded;
            if (!m_isWaitingToDownloadPicture)
            {
                DownloadPicture();
            }
        }
    }

    /// <summary>
    /// Clears the stored callback only if it is the delegate passed in, so one caller can't cancel
    /// another caller's callback.
    /// </summary>
    public void ClearPictureDownloadCallback(Action<FacebookFriend> onPictureDownloaded)
    {
        if (m_onPictureDownloadedCallback == onPictureDownloaded)
        {
            m_onPictureDownloadedCallback = null;
        }
    }

    public void DownloadPicture()
    {
        m_isWaitingToDownloadPicture = true;
        Facebook.instance.fetchProfileImageForUserId(FacebookId, OnPictureDownloaded);
    }

    private void OnPictureDownloaded(Texture2D picture)
    {
        // The in-flight flag is cleared before the callback runs, so the callback may start
        // another download.
        m_isWaitingToDownloadPicture = false;
        m_picture = picture;
        if (m_onPictureDownloadedCallback != null)
        {
            m_onPictureDownloadedCallback(this);
        }
        m_onPictureDownloadedCallback = null;
    }
    #endregion

    #region Savedata
    public void DownloadSavedata(Action<FacebookFriend> onSavedataLoaded)
    {
        m_onSavedataLoaded = onSavedataLoaded;
        RaidersServer.instance.DownloadFile(m_saveFilename, OnSaveDataLoaded);
    }

    private void OnSaveDataLoaded(bool success, int status, byte[] data, params object[] args)
    {
        // Any previous save file is dropped first. On failure or null data SavedFile stays null,
        // but the callback still fires, so callers must check SavedFile.
        m_savedFile = null;
        if (success && data != null)
        {
            m_savedFile = new SavedFile();
            m_savedFile.ReadFromNonEncryptedBuffer(data);
            m_savedFile.VariableSizeHeader.FromCloud = true;
        }
        if (m_onSavedataLoaded != null)
        {
            m_onSavedataLoaded(this);
        }
        m_onSavedataLoaded = null;
    }
    #endregion
}
