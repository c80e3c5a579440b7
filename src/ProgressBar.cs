/*
 * Drives a fill sprite and a remaining-time label, and can be attached under another transform,
 * detached or destroyed.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {
    public UILabel remainingLbl;
    public UISprite fillSprite;

    public bool ForceShowLabel { get; set; }

    private TreeCamera mCamera;
    private TimeString m_timeString = new TimeString();

    void Awake() {
        remainingLbl.text = string.Empty;
    }

    void Start() {
        // Update does nothing until a TreeCamera is found on the main camera.
        mCamera = Camera.main.GetComponent<TreeCamera>();
    }

    /// <summary>
    /// Sets the progress and remaining time.
    /// </summary>
    /// <param name="progress">0 -> 1.</param>
    /// <param name="minutes">Remaining time in minutes.</param>
    public void Set(float progress, double minutes) {
        // The fill only moves forward, and only by more than 0.01. For example, from 0.5, a
        // progress of 0.505 is ignored, 0.52 is applied, and any smaller value is ignored.
        if (progress - fillSprite.fillAmount > 0.01f)
            fillSprite.fillAmount = progress;

        string timeRemaining = m_timeString.GetFormatedTimeString(System.TimeSpan.FromMinutes(minutes), minutes, "STRING_READY");
        // The label is rewritten only when the formatted text changes.
        if (timeRemaining != remainingLbl.text)
            remainingLbl.text = timeRemaining;
    }

    public void Attach(Transform t, Vector3 localPos) {
        transform.parent = t;
        transform.localPosition = localPos;
    }

    public void Detach() {
        transform.parent = null;
    }

    public void Remove() {
        Destroy(gameObject);
    }

    void Update() {
        if (mCamera == null)
            return;

        // Activates the label on every frame once the camera has been found.
        remainingLbl.gameObject.SetActive(true);
    }
}
