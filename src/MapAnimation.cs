using IntegratedAuthoringTool;
using System.Collections.Generic;
using UnityEngine;

public class MapAnimation
{
    private LevelState state = LevelState.NUM;
    private bool isStarted = false;

    private GameObject gameObject;
    private LevelMarker marker;
    private MapAnimationType type;
    private PathMarker pathMarker;
    private List<FogMarker> fogMarkers;

    public MapAnimation(MapAnimationType _type)
    {
        type = _type;
    }

    public MapAnimation(MapAnimationType _type, GameObject _target)
    {
        gameObject = _target;
        type = _type;
    }

    public MapAnimation(MapAnimationType _type, GameObject _target, float _animDuration)
    {
        gameObject = _target;
        type = _type;
    }

    public MapAnimation(MapAnimationType _type, LevelMarker _marker, LevelState _state)
    {
        marker = _marker;
        type = _type;
        state = _state;
    }

    public MapAnimation(MapAnimationType _type, PathMarker _pathMarker)
    {
        type = _type;
        pathMarker = _pathMarker;
    }

    public MapAnimation(MapAnimationType _type, List<FogMarker> _markers)
    {
        type = _type;
        fogMarkers = new List<FogMarker>(_markers);
    }

    public void Clear()
    {
        if (fogMarkers != null)
        {
            fogMarkers.Clear();
        }

        gameObject = null;
        marker = null;
        pathMarker = null;
    }

    public bool IsStarted()
    {
        return isStarted;
    }

    public void Start()
    {
        switch (type)
        {
            case MapAnimationType.FOCUSCAMERA:
                {
#if UNITY_EDITOR
                    Debug.Log("Mapanim - focus camera on: " + (gameObject != null ? gameObject.name : "no game object"));
#endif
                    MapController.GetInstance().CentreCameraOnMarkerIfNeeded(gameObject);
                }
                break;

            case MapAnimationType.UPDATEMARKER:
                {
#if UNITY_EDITOR
                    Debug.Log("Mapanim - update marker: " + marker.name + ", state: " + marker.state + ", transitioinState: " + marker.transitionState);
#endif
                    if (state == LevelState.LOCKED)
                    {
                        MonoSingleton<SFXPlayer>.Instance.PlaySFX("NodeAppears");
                    }
                    else if (state == LevelState.UNLOCKED
                              || state == LevelState.DYNAMIC_UNLOCKED)
                    {
                        MonoSingleton<SFXPlayer>.Instance.PlaySFX("MissionAppears");
                    }

                    marker.SetState(state);

                }
                break;

            case MapAnimationType.REVEALPATH:
                {
#if UNITY_EDITOR
                    Debug.Log("Mapanim - reveal path: " + ((LevelMarker)pathMarker.Source).name);
#endif
                    pathMarker.Reveal(true);

                }
                break;

            case MapAnimationType.REVEALFOG:
                {
#if UNITY_EDITOR
                    Debug.Log("Mapanim - reveal fog");
#endif
                    foreach (FogMarker markerFog in fogMarkers)
                    {
                        markerFog.RemoveFog(true);
                    }

                }
                break;

            case MapAnimationType.REGIONNAMEAPPEAR:
                {
#if UNITY_EDITOR
                    Debug.Log("Mapanim - region name: " + gameObject.name);
#endif
                    MapController.GetInstance().DisplayRegionName(gameObject, true);
                }
                break;

            default:
                break;
        }

        isStarted = true;
    }

    public bool IsFinished()
    {
        bool isFinished;

        switch (type)
        {
            case MapAnimationType.FOCUSCAMERA:
                {
                    GameObject mainCamera = GameObject.Find("Main Camera");
                    TreeCamera treeCamera = mainCamera.GetComponent<TreeCamera>();
                    treeCamera.ResetMoveZoomDuration();
                    isFinished = treeCamera.TargetReached;
                }
                break;

            case MapAnimationType.UPDATEMARKER:
                {
                    isFinished = !marker.IsTransitioning();
#if UNITY_EDITOR
                    Debug.Log("Mapanim - is update marker finished: " + isFinished);
#endif
                }
                break;

            case MapAnimationType.REVEALPATH:
                {
                    isFinished = !pathMarker.IsTransitioning();
#if UNITY_EDITOR
                    Debug.Log("Mapanim - is reveal path finished: " + isFinished);
#endif
                }
                break;

            case MapAnimationType.REVEALFOG:
                {
                    bool result = true;
                    foreach (FogMarker markerFog in fogMarkers)
                    {
                        if (markerFog.IsAnimating())
                        {
                            result = false;
                            break;
                        }
                    }

                    isFinished = result;
#if UNITY_EDITOR
                    Debug.Log("Mapanim - is reveal fog finished: " + isFinished);
#endif
                }
                break;

            case MapAnimationType.REGIONNAMEAPPEAR:
                {
                    Animation anim = gameObject.GetComponent<Animation>();

                    if (!anim.isPlaying)
                    {
                        Transform SFXTransform = gameObject.transform.FindChild("SFX");

                        if( SFXTransform == null )
                        {
                            SFXTransform = FxManager.Instance.PlayFxOnce( FxManager.Instance.m_mapRegionNamesAppearEffectPrefab, Vector3.zero, 3.0f ).transform;
                            SFXTransform.parent = gameObject.transform;
                            SFXTransform.localPosition = Vector3.zero;
                            SFXTransform.localRotation = Quaternion.identity;
                            SFXTransform.gameObject.name = "SFX";

                            isFinished = false;
                        }
                        else
                        {
                            ParticleSystem SFXTransformParticleSystem = SFXTransform.GetComponent<ParticleSystem>();
                            isFinished = !SFXTransformParticleSystem.IsAlive();
                        }
                    }
                    else
                    {
                        isFinished = false;
                    }

#if UNITY_EDITOR
                    Debug.Log("Mapanim - is region name appear finished: " + isFinished);
#endif
                }
                break;

            default:
                isFinished = true;
                break;
        }

        return isFinished;
    }
}
