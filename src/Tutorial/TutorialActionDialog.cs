/*
 * Shows an array of tutorial dialog entries one at a time through MenuManager's dialog box; each
 * box's close callback leads back into OnDialogBoxClosed, which advances an index. OnStart resets
 * the index and opens the first box. Closing the last box completes the action and runs the
 * optional OnDialogClosed callback, unless completeOnShow already completed it at start. Entries
 * that are TutorialDialogTopBarHighlight also toggle status-bar scaler effects and a named UI
 * highlight while on screen.
 */
namespace Tutorial
{
    using UnityEngine;
    
    public class TutorialActionDialog : TutorialAction
    {
        public bool PreLocalized { get; set; }

        private TutorialDialog[]    m_dialog;
        private int			   		m_dialogIndex;
		/// <summary>
		/// Optional callback, run after the last box closes and only when completeOnShow is false.
		/// </summary>
		private System.Action		OnDialogClosed;
        private bool                m_completeOnShow;
        private bool                m_camOnCharacter;
        /// <summary>
        /// Records that this action opened a dialog box, so OnExit closes a box only in that case.
        /// </summary>
        private bool                m_isShowingDialog;
        private bool                m_shouldPause;
        private bool                m_enableFullScreenClose = true;
        private bool                m_forceCamFocus;
        
        public TutorialActionDialog(TutorialDialog[] dialog, System.Action onDialogBoxClosed, bool completeOnShow, bool camOnCharacter = true, bool shouldPause = false, bool enableFullScreenClose = false, bool forceCamFocus = false)
        {
            // By default the text is used as given, so callers pass strings they have already
            // localised; setting PreLocalized to false makes ShowDialogueBox run each text through
            // StringLocalisation.Localise.
            PreLocalized = true;
            OnDialogClosed = onDialogBoxClosed;
            m_dialog = dialog;
            m_completeOnShow = completeOnShow;
            m_camOnCharacter = camOnCharacter;
            m_shouldPause = shouldPause;
            m_enableFullScreenClose = enableFullScreenClose;
            m_forceCamFocus = forceCamFocus;
        }

        public TutorialActionDialog(TutorialDialog[] dialog, bool completeOnShow, bool camOnCharacter, bool shouldPause) : this(dialog, null, completeOnShow, camOnCharacter, shouldPause, false, false)
        {
        }

        public TutorialActionDialog(TutorialDialog[] dialog, bool completeOnShow, bool camOnCharacter) : this(dialog, null, completeOnShow, camOnCharacter, false, false, false)
		{
		}

        public TutorialActionDialog(TutorialDialog[] dialog, bool completeOnShow) : this(dialog, completeOnShow, true, false)
        {
        }
        
		public TutorialActionDialog(TutorialDialog[] dialog, System.Action onDialogBoxClosed) : this(dialog, false, true, false)
		{
			// The chained constructor sets the callback to null, so it is assigned here
			// afterwards.
			OnDialogClosed = onDialogBoxClosed;
		}

		public TutorialActionDialog(TutorialDialog[] dialog) : this(dialog, false, true, false)
		{
		}

		private bool ShowDialog
		{
			// True while the index still points at an entry; for example, with three entries it
			// becomes false once the index reaches 3.
			get { return m_dialogIndex < m_dialog.Length; }
		}

        public bool CamOnCharacter
        {
            get { return m_camOnCharacter; }
        }

        private void ShowCurrentTopBarScalerEffect( bool show )
        {
            TutorialDialogTopBarHighlight effect = m_dialog[m_dialogIndex] as TutorialDialogTopBarHighlight;
            if( effect != null )
            {
                for( int i = 0; i < effect.m_scalerTypes.Length; i++ )
                {
                    MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.ShowScalerEffect( effect.m_scalerTypes[i], show );
                }

                // An empty element name means the entry uses only scaler effects and no UI
                // highlight.
                if( effect.m_elementName != string.Empty )
				{
					if( show )
					{
						MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement( GameObject.Find( effect.m_elementName ), Vector3.zero, effect.m_offset, effect.m_rotation );
					}
					else
					{
						MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
					}
				}
            }
        }

        public override void OnStart()
        {
            // The index is reset before the first box is shown, so a restarted action begins at
            // entry 0. The array needs at least one entry, since ShowDialogueBox reads entry 0.
            m_dialogIndex = 0;
            base.OnStart();         
            ShowDialogueBox();

            if( m_completeOnShow )
            {
                // With completeOnShow, the owner is told to move on as soon as the first box
                // appears, before m_isShowingDialog is set and before the highlight is shown.
                CompleteAction();
            }
            m_isShowingDialog = true;
            ShowCurrentTopBarScalerEffect( true );
        }

        public override void OnExit()
        {
            base.OnExit();
            
            if( MenuManager.Instance != null && MenuManager.Instance.DialogBoxActive && m_isShowingDialog )
            {
                MenuManager.Instance.CloseDialogBox();
                m_isShowingDialog = false;
            }

            m_dialogIndex = 0;
            // Runs after the index has been reset to 0, so it hides the effects of the first
            // entry.
            ShowCurrentTopBarScalerEffect( false );
        }

        private void OnDialogBoxClosed()
        {
            // Effects of the closed entry are hidden before the index moves on.
            ShowCurrentTopBarScalerEffect( false );
            ++m_dialogIndex;
            if (ShowDialog)
            {
                ShowCurrentTopBarScalerEffect( true );
                ShowDialogueBox();
            }
            else if (!m_completeOnShow)
            {
                m_isShowingDialog = false;
                CompleteAction();

                if (OnDialogClosed != null)
                {
                    OnDialogClosed();
                }
            }            
        }

        private void ShowDialogueBox()
        {
            // Entries without a sprite name use the overload that takes the camera-on-character
            // flag; entries with a sprite pass the sprite name in place of that flag.
            if (string.IsNullOrEmpty(m_dialog[m_dialogIndex].m_spriteName))
            {
                MenuManager.Instance.ShowDialogBox(PreLocalized ? m_dialog[m_dialogIndex].m_text : StringLocalisation.Localise(m_dialog[m_dialogIndex].m_text), m_dialog[m_dialogIndex].m_charId, OnDialogBoxClosed, m_camOnCharacter, m_shouldPause, m_enableFullScreenClose, m_forceCamFocus, false);
            }
            else
            {
                MenuManager.Instance.ShowDialogBox(PreLocalized ? m_dialog[m_dialogIndex].m_text : StringLocalisation.Localise(m_dialog[m_dialogIndex].m_text), m_dialog[m_dialogIndex].m_charId, m_dialog[m_dialogIndex].m_spriteName, OnDialogBoxClosed, m_shouldPause, m_enableFullScreenClose, m_forceCamFocus, false);
            }
        }
    }
}
