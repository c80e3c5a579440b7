/*
 * Base for scripted intro missions. It reports no mission type, objectives or area progress, and
 * on setup it hooks the ambient music to the intro UI being destroyed, turns effects off and hands
 * over to the subclass's IntroSetup. Subclasses finish through IntroEnd(bool), which SkipIntro
 * calls with true.
 */
using System;
using System.Collections;
using UnityEngine;

abstract class IntroMissionBase : ScriptableMission
{
    protected IntroMissionBase() {}
                            
    protected override MissionType GetMissionType()
    {
        return MissionType.None;
    }

    protected override string GetMissionObjectivesDescription()
    {
        return string.Empty;
    }

    protected override string GetAreaProgress()
    {
        return string.Empty;
    }

    protected override void OnMissionSetup()
    {
        // StartIntroMusic detaches itself after its first call, so the ambient loop starts only
        // once.
        IntroBattleState.IntroUIDestroyed += StartIntroMusic;
        MonoSingleton<App>.Instance.GameSessionOptions.EffectsActive = false;
        IntroSetup();
    }

    protected abstract void IntroSetup();

    protected virtual void IntroEnd(bool skipIntro) { ;}

    public override void OnMissionSuccess()
    {
        base.OnMissionSuccess();
    }

    protected GameObject ShowKillMarker(GameObject target)
    {
        GameObject go = UnityEngine.Object.Instantiate(MonoSingleton<App>.Instance.TutorialManager.m_arrow3DWorldPrefab) as GameObject;
        go.name = "TutorialArrowWorld";
        go.transform.parent = target.transform;
        go.transform.localPosition = -Vector3.forward * 100f;
        go.transform.localRotation = Quaternion.identity;
        go.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_TUTORIAL_TAP_TO_ATTACK");
        return go;
    }

    protected void ScheduleRetreatAll(float delay) {
        // Invoke resolves ExecuteRetreatAll by name, so that method must keep its name.
        Invoke("ExecuteRetreatAll", delay);
    }

    protected void ExecuteRetreatAll() {
        m_combatController.ForceAllPlayerCharactersToRetreat(true);
    }


    protected IEnumerator FadeMusic()
    {
        AudioSource audioSrc = MonoSingleton<SFXPlayer>.Instance.m_musicPlayer;
        // Each frame moves the volume a fraction deltaTime / 3 toward zero, a slowing decay. At 60
        // fps, going from 1 down to 0.1 takes about 414 frames, roughly 6.9 seconds, after which
        // the source is stopped.
        while (audioSrc.volume > 0.1f)
        {
            audioSrc.volume = Mathf.Lerp(audioSrc.volume, 0f, Time.deltaTime / 3f);
            yield return null;
        }

        audioSrc.Stop();
    }

    private void StartIntroMusic()
    {
        // Get the first point on the path that has been labeled "AmbientSound".
        CombatPath combatPath = m_currentPage.GetPathByName("AmbientSound");
        AudioSource audio = MonoSingleton<SFXPlayer>.Instance.PlaySFX("CombatAmbientLoop", combatPath.nodes[ 0 ].pos, true);
        audio.maxDistance = 2500f;
        IntroBattleState.IntroUIDestroyed -= StartIntroMusic;
    }
    
    /// <summary>
    /// Restores effects and XP before ending with the skip flag set.
    /// </summary>
    private void SkipIntro()
    {
        MonoSingleton<App>.Instance.GameSessionOptions.EffectsActive = true;
        CombatController.s_debugDisableXP = false;
        IntroEnd(true);
        
    }
}
