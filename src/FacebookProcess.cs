/*
 * Logs the player out only after trying to upload the save. A blocking popup is shown, then the
 * save is uploaded. On success the last device is recorded and logout proceeds. On failure the
 * error is logged and the player can retry the whole flow or continue without a cloud save.
 * ProcessLogout logs out of the social service, finalises the server process, destroys the
 * analytics object and returns to the connection screen.
 */
using UnityEngine;

public class FacebookProcess : MonoBehaviour
{
    private ServerFacebookProcess m_serverProcess;

    public void Trigger(ServerProcess process)
    {
        // The as cast gives null for any process that is not a ServerFacebookProcess.
        m_serverProcess = process as ServerFacebookProcess;
        StartLogout();
    }

    private void StartLogout()
    {
        m_serverProcess.Popup.Setup(StringLocalisation.Localise(""), StringLocalisation.Localise("STRING_CONNECTION"), StringLocalisation.Localise("STRING_POPUP_SAVING_GAME"), false, false);
        // Both buttons are hidden so the popup cannot be dismissed while the upload runs.
        m_serverProcess.Popup.ShowOKButton(false);
        m_serverProcess.Popup.ShowCancelButton(false);

        // Force a save
        MonoSingleton<App>.Instance.SavegameManager.UploadToServer(delegate(FileTransfertResult flt)
        {
            if (flt == FileTransfertResult.Success)
            {
                RaidersServer.instance.SetLastDevice();

                ProcessLogout();
            }
            else
            {
                RaidersServer.instance.Logger.SendLog("[FacebookProcess - Logout] Error: Save game failed!", flt.ToString());

                m_serverProcess.Popup.Setup(StringLocalisation.Localise("STRING_CONNECTION_RETRY"), StringLocalisation.Localise("STRING_CONNECTION_REQUIRED"), StringLocalisation.Localise("STRING_LOGOUT_NO_CLOUDSAVE"), false, false);
                // OK restarts the flow from the beginning, including a fresh upload attempt.
                // Cancel, relabelled Continue, logs out without a cloud save.
                m_serverProcess.Popup.ShowOKButton(true, (ConfirmPopup popup) => {
                    m_serverProcess.Popup.ShowOKButton(false);
                    m_serverProcess.Popup.ShowCancelButton(false);
                    StartLogout();
                });
                m_serverProcess.Popup.ShowCancelButton(true, StringLocalisation.Localise("STRING_CONTINUE"), (ConfirmPopup popup) => {
                    m_serverProcess.Popup.ShowOKButton(false);
                    m_serverProcess.Popup.ShowCancelButton(false);
                    ProcessLogout();
                });
            }
        });
    }

    private void ProcessLogout() {
        SocialManager.Instance.Logout();
        m_serverProcess.Finalise();
        // Cleared after Finalise, so this component holds no process once logout starts.
        m_serverProcess = null;

        Destroy(LittleRaidersAnalytics.Instance.gameObject);

        MonoSingleton<App>.Instance.GoBackToConnectionScreen();
    }
}
