/*
 * Drives a villager's on-screen sprite avatar. It builds the avatar from a skeleton prefab and the
 * character's customisation, and plays animations and looping sound effects for actions.
 * Destination requests are turned into a NavigationPath made of routes inside buildings, chained
 * through locale connections and the trunk. Each route builder reads where the previous leg ended
 * through GetCurrentLocation, appends its own leg, and then BeginJourney starts the path. After
 * that, UpdateMovement is expected each frame: it calls UpdateDestination to advance path points
 * and steps the transform toward DestinationPos. Building replacement is handled in two phases,
 * OnBuildingReplaceBegin and then OnBuildingReplaceEnd.
 */
using System.Collections.Generic;
using UnityEngine;

public class HumanAvatar : Avatar
{
    /// <summary>
    /// Paired stacks that CachePlayingAnimationAndDirection pushes together. The replay methods pop
    /// from them, so nested caches are restored innermost first.
    /// </summary>
    private Stack<string> m_CachedAnims = new Stack<string>();
    private Stack<OscarDirection> m_CachedDirections = new Stack<OscarDirection>();

    public HumanAvatar(Character c)
        : base(c)
    {
        m_ForcedFacing = Avatar.Facing.Auto;

        // CreateAvatar assigns m_Controller, so it has to run before anything below that uses
        // HumanController or Controller.
        CreateAvatar(c.CharacterData.Customisation);

        HumanController.name = c.DisplayName;

        if (c.GetCharacterClassType() == ECharacterClass.Builder)
        {
            HumanController.SetCustomisation(BodyPart.PrimaryWeapon, "Hammer");
            // Builders hit with their hammers instead of their collision box so we need to delete the box on their weapon
            Object.Destroy(Controller.GetComponentInChildren<BoxCollider>());
        }
        else
        {
            // Non-builders keep their collider and take their weapon sprites from the character's
            // equipment.
            HumanController.SetPrimaryCustomisation(c.CharacterData.GetPrimaryEquipment());
            HumanController.SetSecondaryCustomisation(c.CharacterData.GetSecondaryEquipment());
        }

        // The path object is created last because it needs the controller's game object. Every
        // routing method reads NavPath.
        NavPath = new NavigationPath(Controller.gameObject, this, c);
    }

	// ////////////////////////////////////////////
	// Private member vars etc
	// ////////////////////////////////////////////

    private enum DestType
    {
        eNone,
        eBuilding,
        eNavPath,
    }

    /// <summary>
    /// Selects how UpdateDestination and HasReachedDestination behave. With eNone, UpdateMovement
    /// does nothing.
    /// </summary>
    private DestType m_Destination;

    /// <summary>
    /// Cached transforms of the sprite hierarchy, so parts can be reached without searching each
    /// time.
    /// </summary>
    private struct Skeleton
    {
        public Transform Limbs;
        public Transform Body;
        public Transform Clothes;
        public Transform Face;
        public Transform Hair;
        public Transform Arm;
        public Transform Weapon;
        /// <summary>
        /// Expects the nesting Limbs/Body, with Clothes, Face and Arm under Body, Hair under Face
        /// and Weapon under Arm. Each lookup runs from the node found before it.
        /// </summary>
        public void FindNodes(Transform root)
        {
            Limbs = root.Find("Limbs");
            Body = Limbs.Find("Body");
            Clothes = Body.Find("Clothes");
            Face = Body.Find("Face");
            Hair = Face.Find("Hair");
            Arm = Body.Find("Arm");
            Weapon = Arm.Find("Weapon");
        }
        /// <summary>
        /// Only Limbs, Body and Face are tinted, so Hair and Clothes keep their colours. A node
        /// without an exSprite component is skipped.
        /// </summary>
        public void TintSkinSprites(Color tint)
        {
            exSprite limb = Limbs.gameObject.GetComponent<exSprite>();
            if (limb)
            {
                limb.color = tint;
            }
            exSprite body = Body.gameObject.GetComponent<exSprite>();
            if (body)
            {
                body.color = tint;
            }
            exSprite face = Face.gameObject.GetComponent<exSprite>();
            if (face)
            {
                face.color = tint;
            }
        }
    }

    private Skeleton m_skeleton;

    /// <summary>
    /// The displacement from the last UpdateMovement. HasReachedCurrentDestinationPoint uses it to
    /// detect overshooting.
    /// </summary>
    private Vector3 m_vLastMovement;

    /// <summary>
    /// Actions with one fixed animation are looked up here first. Actions with several choices live
    /// in s_ActionAnimsMulti and are only checked when the action is missing here.
    /// </summary>
    private static Dictionary<ActionType, string> s_ActionAnimsSingle;
    private static Dictionary<ActionType, List<string>> s_ActionAnimsMulti;

    /// <summary>
    /// Set in the static constructor to (0, 0, -0.01) and added to every destination point.
    /// </summary>
    private static Vector3 kvPutAvatarInFrontOfDestinationOffset;

    /// <summary>
    /// Caps the frame time used for walking, so one long frame moves the avatar at most rate × 0.1.
    /// It also serves as the lower bound of the z jitter in SetDestinationPos.
    /// </summary>
    private const float kfMaxTimeDelta = 0.1f;

    /// <summary>
    /// Indexed by the Facing enum's integer value together with FacingY. Index 2 gives the
    /// direction (1, 0) and index 4 gives (-1, 0).
    /// </summary>
    private static float[] FacingX = {
        0.0f, 0.0f, 1.0f, 0.0f, -1.0f
    };

    private static float[] FacingY = {
        0.0f, 1.0f, 0.0f, -1.0f, 0.0f
    };

    private Vector3 DestinationPos
    {
        get;
        set;
    }

    private Building DestinationBuilding
    {
        get;
        set;
    }

    private NavigationPath NavPath
    {
        get;
        set;
    }

    /// <summary>
    /// This is null if the skeleton's controller is of another type.
    /// </summary>
    private OscarCharacterController HumanController
    {
        get { return m_Controller as OscarCharacterController; }
    }

    // ////////////////////////////////////////////
	// Static
	// ////////////////////////////////////////////

    static HumanAvatar()
    {
        kvPutAvatarInFrontOfDestinationOffset = new Vector3(0.0f, 0.0f, -0.01f);

        s_ActionAnimsSingle = new Dictionary<ActionType, string>();

        s_ActionAnimsSingle.Add(ActionType.Idle, "Idle");
        s_ActionAnimsSingle.Add(ActionType.Hammer, "SwordAttack");
        s_ActionAnimsSingle.Add(ActionType.Saw, "Operating");
        s_ActionAnimsSingle.Add(ActionType.Drink, "Drink");
        s_ActionAnimsSingle.Add(ActionType.Sleep, "Sleep");
        s_ActionAnimsSingle.Add(ActionType.Coma, "Injured");
        s_ActionAnimsSingle.Add(ActionType.Operate, "Operating");
        s_ActionAnimsSingle.Add(ActionType.Sit, "Sit");
        s_ActionAnimsSingle.Add(ActionType.Eat, "Eat");
        s_ActionAnimsSingle.Add(ActionType.Salute, "Greeting");
        s_ActionAnimsSingle.Add(ActionType.GiveAcorn, "Gainitem");

        s_ActionAnimsMulti = new Dictionary<ActionType, List<string>>();

        List<string> animsdance = new List<string>();
        animsdance.Add("Jump");
        s_ActionAnimsMulti.Add(ActionType.Dance, animsdance);

        List<string> animsbaddance = new List<string>();
        animsbaddance.Add("Fall");
        s_ActionAnimsMulti.Add(ActionType.BadDance, animsbaddance);
        
    }

    /// <summary>
    /// Returns false when the action is in neither table, or when its multi list is empty. In those
    /// cases strAnimName is left untouched. For example, Dance has the single-entry list {"Jump"},
    /// so it always yields "Jump", while Hammer maps directly to "SwordAttack".
    /// </summary>
    private static bool GetAnimForAction(ActionType action, ref string strAnimName)
    {
        bool acquired = false;

        if (s_ActionAnimsSingle.ContainsKey(action))
        {
            strAnimName = s_ActionAnimsSingle[action];
            acquired = true;
        }
        else if (s_ActionAnimsMulti.ContainsKey(action))
        {
            List<string> anims = s_ActionAnimsMulti[action];
            int count = anims.Count;
            if (count > 0)
            {
                int i = FGRandom.GetRandomIntExcludingMax(count);
                strAnimName = anims[i];
                acquired = true;
            }
        }

        return acquired;
    }

    // ////////////////////////////////////////////
	// Override funcs
	// ////////////////////////////////////////////

    public override void DestroyAttachedParticles()
    {
        ParticlesManager.Instance.DestroyEffectsAttachedTo(Controller.gameObject);
    }

    /// <summary>
    /// The path is started before the action queue is reset. The work action then replaces whatever
    /// was queued, so the character performs it on arrival. If the building offers no construction
    /// path, nothing is queued, but m_Destination has already been set to eNavPath.
    /// </summary>
    public override void SetDestination_BuildingSiteChoice(Building buildingsite)
    {
        m_Destination = DestType.eNavPath;

        PathDefinition path = null;
        PathLocation workloc = PathLocation.None;
        ActionType workaction = ActionType.None;

        if (buildingsite.GetRandomConstructionPathAndAction(ref path, ref workloc, ref workaction))
        {
            NavPath.AddPathForBuilder(buildingsite, workloc);
            BeginJourney();
            Char.ClearActionQueue();
            Char.QueueAction(workaction);
        }
    }

    public override void SetCurrentPathLocation_NoJourney(Building destnode, PathLocation destloc)
    {
        // When the target is CentreHub, a different location on that hub is chosen as the start,
        // because AddRouteWithinNode adds nothing when start and target are equal.
        PathLocation centreloc = (destloc == PathLocation.CentreHub) ? destnode.GetRandomOtherLocationOnSameHub(PathLocation.CentreHub) : PathLocation.CentreHub;
        AddRouteWithinNode(destnode, centreloc, destloc);

        // The route is recorded and then the path is cleared. No journey begins, and eNone keeps
        // UpdateMovement from moving the avatar.
        NavPath.ClearPath();

        m_Destination = DestType.eNone;
    }

    /// <summary>
    /// The route depends on three cases: nodes in different locales, which both need trunk access;
    /// different nodes in the same locale; or the same node. If no case adds a route, for example
    /// when the avatar already stands at destloc, BeginJourney is not called.
    /// </summary>
    public override void SetDestination_NodeLocation(Building destnode, PathLocation destloc)
    {
        m_Destination = DestType.eNavPath;
        bool foundroute = false;

        Building currnode = GetDefaultPathable();
        PathLocation currloc = GetCurrentLocation(currnode);
        if (currnode == null || destnode == null)
        {
            return;
        }
        // A location the destination building lacks falls back to its centre hub.
        if (!destnode.ContainsLocation(destloc))
        {
            destloc = PathLocation.CentreHub;
        }
        PathLocale currlocale = currnode.GetLocale();
        PathLocale destlocale = destnode.GetLocale();
        if (currlocale != destlocale)
        {
            if (currlocale.ConnectsToTrunk() && destlocale.ConnectsToTrunk())
            {
                foundroute = AddRouteToNodeInDifferentLocale(currnode, destnode, destloc);
            }
        }
        else
        {
            if (currnode != destnode)
            {
                foundroute = AddRouteToNodeInSameLocale(currnode, destnode, destloc);
            }
            else
            {
                foundroute = AddRouteWithinNode(currnode, currloc, destloc);
            }
        }
        if (foundroute)
        {
            BeginJourney();
        }
    }

    public override Building GetDefaultPathable()
    {
        // Prefers the building where the last route ended and falls back to the character's house.
        // The result can still be null.
        return NavPath.GetLastPathProvider() ?? Char.GetHouse();
    }

    // Roam freely within node's locations
    public override void SetDestination_RoamingInPathable()
    {
        Building node = GetDefaultPathable();
        if (node != null)
        {
            SetDestination_RoamingInPathable(node);
        }
    }

    /// <summary>
    /// In 20% of calls (a roll below 0.2) the avatar first tries a hub directly connected to its
    /// location. Otherwise it tries another non-trunk location on its own hub, and then a connected
    /// hub. If all of these return None, no journey starts.
    /// </summary>
    public override void SetDestination_RoamingInPathable(Building node)
    {
        m_Destination = DestType.eNavPath;

        PathLocation destloc = PathLocation.None;
        PathLocation startloc = GetCurrentLocation(node);

        if (FGRandom.GetRandomFloat() < 0.2f)
        {
            destloc = node.GetRandomDirectlyConnectedHub(startloc);
        }
        if (destloc == PathLocation.None)
        {
            destloc = node.GetRandomOtherNonTrunkLocationOnSameHub(startloc);
            if (destloc == PathLocation.None)
            {
                destloc = node.GetRandomDirectlyConnectedHub(startloc);
            }
        }
        if (destloc != PathLocation.None)
        {
            AddRouteWithinNode(node, startloc, destloc);
            BeginJourney();
        }
    }

    // Roam freely within node's locale
    public override void SetDestination_RoamingInLocale()
    {
        Building startnode = GetDefaultPathable();
        if (startnode != null)
        {
            SetDestination_RoamingInLocale(startnode);
        }
    }

    public override void SetDestination_RoamingInLocale(Building startnode)
    {
        m_Destination = DestType.eNavPath;

        PathLocale startlocale = startnode.GetLocale();
        // A locale with one node or none has nowhere else to go, so roaming stays inside the
        // current building.
        if (startlocale == null || startlocale.GetNumNodes() <= 1)
        {
            SetDestination_RoamingInPathable(startnode);
            return;
        }

        // Bridges are excluded from the candidates. If no node is found or no connection route
        // exists, roaming falls back to the current building.
        Building destnode = startlocale.GetRandomOtherNodeExcludingBridges(startnode, Char);
        bool foundroute = (destnode != null);
        if (foundroute)
        {
            foundroute = AddRouteToNodeInSameLocale(startnode, destnode, PathLocation.None);
        }

        if (!foundroute)
        {
            SetDestination_RoamingInPathable(startnode);
            return;
        }

        BeginJourney();
    }

    // Roam freely around the tree via the trunk
    public override void SetDestination_RoamingAroundTree()
    {
        Building startnode = GetDefaultPathable();
        if (startnode != null)
        {
            SetDestination_RoamingAroundTree(startnode);
        }
    }

    /// <summary>
    /// Fallbacks go from widest to narrowest. A start with no locale roams in its building. A
    /// locale without trunk access roams in the locale, or in the building if the locale has at
    /// most one node. A trunk-connected locale with no other trunk locale roams in the locale.
    /// </summary>
    public override void SetDestination_RoamingAroundTree(Building startnode)
    {
        m_Destination = DestType.eNavPath;

        PathLocale startlocale = startnode.GetLocale();
        if (startlocale == null)
        {
            SetDestination_RoamingInPathable(startnode);
            return;
        }
        if (!startlocale.ConnectsToTrunk())
        {
            if (startlocale.GetNumNodes() <= 1)
            {
                SetDestination_RoamingInPathable(startnode);
            }
            else
            {
                SetDestination_RoamingInLocale(startnode);
            }
            return;
        }

        PathLocale destlocale = MonoSingleton<TreeManager>.Instance.TreeStructure.GetRandomOtherLocaleConnectingToTrunk(startlocale);
        if (destlocale == null)
        {
            SetDestination_RoamingInLocale(startnode);
            return;
        }

        AddRouteToLocale(startnode, destlocale, PathLocation.CentreHub);

        BeginJourney();
    }

    /// <summary>
    /// Besides stopping the path, this switches to the Idle animation. AdvanceNavPath and
    /// UpdateDestination call it when a path ends or loses its point.
    /// </summary>
    public override void ClearDestination()
    {
        m_Destination = DestType.eNone;
        NavPath.ClearPath();
        HumanController.PlayAnimation("Idle");
    }

	/// <summary>
	/// Unlike ClearDestination, this also hands facing back to automatic.
	/// </summary>
	public override void ClearPathing()
	{
		ClearDestination ();
		m_ForcedFacing = Avatar.Facing.Auto;
	}

    public override bool IsCurrentlyPathingWithin(Building provider)
    {
        return NavPath.GetCurrentPositionPathProvider() == provider;
    }

    public override Building GetCurrentBuilding()
    {
        return NavPath.GetCurrentPositionPathProvider();
    }

    public override bool IsCurrentlyPathingTo(Building provider)
    {
        return NavPath.HasUntraversedPathTo(provider);
    }

    /// <summary>
    /// With eNone this reports true at once. A nav path counts as reached only when the current
    /// point is reached and NavPath is no longer active, so intermediate points do not end the
    /// journey.
    /// </summary>
    public override bool HasReachedDestination()
    {
        bool reached = true;

        switch (m_Destination)
        {
            case DestType.eBuilding:
                reached = HasReachedCurrentDestinationPoint();
                break;
            case DestType.eNavPath:
                reached = HasReachedCurrentDestinationPoint();
                if (reached)
                {
                    reached = !NavPath.IsActive();
                }
                break;
        }
        return reached;
    }

    public override void UpdateMovement()
    {
        if (m_Destination != DestType.eNone)
        {
            // The destination is refreshed first, so a point reached last frame is advanced before
            // the new step is aimed.
            UpdateDestination();

            Vector3 pos = Controller.transform.localPosition;

            // Save old position
            Vector3 vOldPos = pos;
            Vector3 dir = DestinationPos - pos;
            // When NavPath moves the position itself, that result is used as-is. The facing
            // direction is then aimed from the old position at the refreshed destination.
            if (NavPath.ManipulatePosition(ref pos))
            {
                m_vLastMovement = pos - vOldPos;
                UpdateDestination();
                dir = DestinationPos - vOldPos;
                dir.Normalize();
            }
            else
            {
                dir = DestinationPos - vOldPos;
                dir.Normalize();
                // Free walking is a straight step toward the destination at the character's rate.
                // For example, a rate of 30 with a frame of 0.25 s, clamped to 0.1, moves the
                // avatar 3 units.
                float dt = LimitTimeDelta(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime());
                m_vLastMovement = dir * Char.GetMovementRate() * dt;
                pos = vOldPos + m_vLastMovement;
            }

            Controller.transform.localPosition = pos;

            // If Auto, only look in the right direction
            if (m_ForcedFacing == Avatar.Facing.Auto)
            {
                if (HumanController.LookInDirection_TreeSpace(dir))
                {
                    HumanController.RefreshAnimation();
                }
            }
        }
    }

    public override void FaceCamera()
    {
        if (m_ForcedFacing == Facing.Auto)
        {
            // (0, 0, -1) is passed as the look direction. This happens only while facing is
            // automatic.
            Vector3 dir = new Vector3(0.0f, 0.0f, -1.0f);
            if (HumanController.LookInDirection_TreeSpace(dir))
            {
                HumanController.RefreshAnimation();
            }
        }
    }

    /// <summary>
    /// None is ignored. Auto is only stored, so the next movement decides the direction. Any other
    /// value turns the avatar to its FacingX/FacingY vector at once and locks it there until Auto
    /// is set again.
    /// </summary>
    public override void ForceFacing(Avatar.Facing facing)
    {
        if (facing != Facing.None)
        {
            if (facing != Facing.Auto)
            {
                Vector3 dir = new Vector3(FacingX[(int)facing], FacingY[(int)facing], 0.0f);
                if (HumanController.LookInDirection_TreeSpace(dir))
                {
                    HumanController.RefreshAnimation();
                }
            }
            m_ForcedFacing = facing;
        }
    }

    /// <summary>
    /// Only Walk and Climb have animations. Other locomotion types leave the current animation
    /// playing.
    /// </summary>
    public override void SetLocomotion(LocomotionType locomotion)
    {
        switch (locomotion)
        {
            case LocomotionType.Walk:
                HumanController.PlayAnimation("Walk");
                break;
            case LocomotionType.Climb:
                HumanController.PlayAnimation("Climb");
                break;
        }
    }

    public override void RestartAnimIfFinished()
    {
        if (HumanController.HasAnimationFinished())
        {
            HumanController.RefreshAnimation();
        }
    }

    public override void StopActionAnimation()
    {
        HumanController.StopAnimation();
    }

    /// <summary>
    /// This stops only the looping action sound. StopActionAnimation is the call that stops the
    /// animation.
    /// </summary>
    public override void CancelActionAnimation()
    {
        Controller.audio.Stop();
    }

    /// <summary>
    /// Any running sound is stopped first, even if no animation is found. A clip is started only
    /// when the action has an animation and the SFX bank returns an entry. It loops until stopped.
    /// </summary>
    public override bool PlayActionAnimation(ActionType action, string sfx)
    {
        if (Controller.audio.isPlaying)
        {
            Controller.audio.Stop();
        }
        bool animacquired = PlayActionAnimation(action);
        if (animacquired)
        {
            SFXBankEntry entry = MonoSingleton<SFXPlayer>.Instance.GetSFX(sfx);
            if (entry != null)
            {
                Controller.audio.loop = true;
                Controller.audio.clip = entry.Clip;
                Controller.audio.volume = entry.Volume;
                Controller.audio.Play();
            }
        }

        return animacquired;
    }

    public override bool PlayActionAnimation(ActionType action)
    {
        string strAnimName = string.Empty;
        if (GetAnimForAction(action, ref strAnimName))
        {
            HumanController.PlayAnimation(strAnimName);
            return true;
        }
        return false;
    }

    public override void CachePlayingAnimationAndDirection()
    {
        m_CachedAnims.Push(HumanController.GetPlayingAnimationName());
        m_CachedDirections.Push(HumanController.GetDirection());
    }

    /// <summary>
    /// Pops only the animation stack. The direction pushed with it stays on m_CachedDirections.
    /// </summary>
    public override void ReplayCachedAnimation()
    {
        if (m_CachedAnims.Count > 0)
        {
            string strAnim = PopCachedAnimation();
            HumanController.PlayAnimation(strAnim);
        }
    }

    /// <summary>
    /// Both stacks must be non-empty. The direction is applied before the animation starts.
    /// </summary>
    public override void ReplayCachedAnimationAndDirection()
    {
        if (m_CachedAnims.Count > 0 && m_CachedDirections.Count > 0)
        {
            HumanController.OverrideDirection(PopCachedDirection());
            HumanController.PlayAnimation(PopCachedAnimation());
        }
    }

    public override void PlayDebugMarkerParticleEffect()
    {
        // Reuses the level-up effect prefab. Nothing happens if the FxManager has none.
        GameObject go = FxManager.Instance.m_characterLevelUpFX;
        
        if (null != go)
        {
            // The copy is parented to the avatar so it follows it. The health bar is hidden for 3
            // s, and the copy is destroyed after 3.5 s.
            GameObject instance = Object.Instantiate(go, Controller.transform.position, Controller.transform.rotation) as GameObject;

            Controller.HideHealthBar(3.0f);
            instance.transform.parent = Controller.transform;
            Object.Destroy(instance, 3.5f);
        }
    }

    /// <summary>
    /// Order matters here. If the character's own house was replaced while it slept or lay in a
    /// coma, the state machine first goes to a waiting state, then paths are repaired, and finally
    /// it returns to the resting or coma state.
    /// </summary>
    public override void OnBuildingReplaceEnd(Building building)
    {
        ActionType lastaction = Char.GetLastPerformedAction();

        if (Char.GetHouse() == building)
        {
            if (lastaction == ActionType.Sleep || lastaction == ActionType.Coma)
            {
                Char.m_StateMachine.GotoWaitingState(Destination.eNone, ActionType.Idle);
            }
        }

        // Pairs with OnBuildingReplaceBegin. Both act only while a destination is active.
        // ReplacePaths receives Char.ClearActionQueue as an argument. If replacement fails, the
        // avatar stops and idles.
        if (m_Destination != DestType.eNone)
        {
            if (NavPath.NeedsToReplacePaths())
            {
                if (NavPath.ReplacePaths(building, Char.ClearActionQueue))
                {
                    NavPath.StartPath();
                }
                else
                {
                    ClearDestination();
                }
            }
        }

        if (Char.GetHouse() == building)
        {
            if (lastaction == ActionType.Sleep)
            {
                Char.m_StateMachine.GotoRestingState();
            }
            else if (lastaction == ActionType.Coma)
            {
                Char.m_StateMachine.GotoComaState();
            }
        }
    }

    public override void OnBuildingReplaceBegin(Building building)
    {
        if (m_Destination != DestType.eNone)
        {
            NavPath.PrepareToReplacePaths(building);
        }
    }

    private void CreateAvatar(CharacterCustomisationInstance customisation)
    {
        // Create from character's skeleton prefab
        string skeletonname = Char.CharacterData.Data.skeletonPrefab;
        GameObject skeletonprefab = CombatSkeletonDB.Instance.GetSkeletonData(skeletonname).skeleton;

        // Instantiate do we don't change the prototype
        Vector3 offscreen = new Vector3(0.0f, -100.0f, -5.0f);
        // The copy is placed at (0, -100, -5) until the character is positioned.
        GameObject go = Object.Instantiate(skeletonprefab, offscreen, skeletonprefab.transform.rotation) as GameObject;

        go.SetActive(true);

        // HumanController reads m_Controller, so every controller call below depends on this
        // assignment.
        m_Controller = go.GetComponent<OscarCharacterController>();

        // tell the controller the name of the skeleton so we can fetch animations from the DB
        HumanController.SetSkeletonName(Char.CharacterData.Data.skeletonPrefab);

        HumanController.SetHealthProvider(Char.CharacterData);
        // Don't hide the health bar upon villager death.
        HumanController.HideHealthBarWhenDead = false;
        HumanController.ShowHealthBar();

        CharacterStateMachine sm = Controller.GetComponent<CharacterStateMachine>();
        // The prefab's state machine is enabled and handed to the character, which drives its
        // behaviour.
        sm.enabled = true;
        Char.SetStateMachine(sm);

        // Clicking the avatar issues a select command for this character.
        CommandClick click = Controller.gameObject.AddComponent<CommandClick>();
        CmdSelectVillager cmd = new CmdSelectVillager();
        cmd.Character = Char;
        click.Command = cmd;

        // Forward events to the main camera
        UIForwardEvents eventforwarder = go.AddComponent<UIForwardEvents>();
        eventforwarder.onPress = true;
        eventforwarder.onDrag = true;
        eventforwarder.onDoubleClick = true;
        eventforwarder.onDrop = true;
        eventforwarder.target = Camera.main.gameObject;

        // Must run after instantiation, because the nodes are found under the new copy.
        m_skeleton.FindNodes(Controller.transform);

        // Reset and restring all the avatar animations
        SetAnimationStrings(customisation);

        // The part and skin strings are set before Initialise, and the Idle sprite animation plays
        // after it.
        HumanController.Initialise(false);

        HumanController.PlaySpriteAnimation("Idle");

        // Builders end with the health bar hidden, even though it was shown above.
        if (Char.IsBuilder())
        {
            HumanController.HideHealthBar();
        }
    }

    private bool AddRouteToLocale(Building startnode, PathLocale destlocale, PathLocation destloc)
    {
        return AddRouteToLocale(startnode, destlocale, destloc, null);
    }

    // Note that idealdestnode is completely optional, and there is no guarantee the that the destination node will be used. 
    //  It is used merely to attempt to have the avatar arrive at an ideal node for a subsequent part of the journey.
    private bool AddRouteToLocale(Building startnode, PathLocale destlocale, PathLocation destloc, Building idealdestnode)
    {
        PathLocale startlocale = startnode.GetLocale();
        if (startlocale == null || destlocale == null)
        {
            return false;
        }
        if (!startlocale.ConnectsToTrunk() || !destlocale.ConnectsToTrunk())
        {
            return false;
        }

        Building currnode = startnode;
        PathLocation currloc = GetCurrentLocation(currnode);
        if (currnode.ConnectsToTrunk())
        {
            PathLocation trunkloc = PathLocation.Trunk;
            AddRouteWithinNode(currnode, currloc, trunkloc);
        }
        else
        {
            Building middlenode = startlocale.GetRandomNodeConnectingToTrunk();
            if (!AddRouteToNodeInSameLocale(currnode, middlenode, PathLocation.Trunk))
            {
                return false;
            }
        }

        Building destnode = null;
        if (idealdestnode != null)
        {
            if (idealdestnode.ConnectsToTrunk())
            {
                destnode = idealdestnode;
            }
            else
            {
                destnode = destlocale.GetRandomNodeConnectingToTrunk();
                destloc = PathLocation.CentreHub;
            }
        }
        else
        {
            destnode = destlocale.GetRandomNodeConnectingToTrunk();
        }
        currloc = PathLocation.Trunk;
        AddPathOnArrivalAtNode(destnode, currloc, destloc);
        return true;
    }
    
    /// <summary>
    /// Chains one within-node route per building along the connection route. For example, with
    /// connections A→B and B→C, it routes inside A from the current location to the first
    /// LocationFrom. Inside B it routes from the first LocationTo to the second LocationFrom. On
    /// reaching C it routes from the second LocationTo to destloc, or to a random location when
    /// destloc is None. An empty connection route adds nothing and returns false.
    /// </summary>
    private bool AddRouteToNodeInSameLocale(Building startnode, Building destnode, PathLocation destloc)
    {
        PathLocale locale = startnode.GetLocale();
        
        Building currnode = startnode;
        PathLocation currloc = GetCurrentLocation(currnode);
        
        List<LocaleNodeConnection> connectionroute = locale.GetConnectionRoute(currnode, destnode);
        int numtrackconnections = connectionroute.Count;
        if (numtrackconnections <= 0)
        {
            return false;
        }

        LocaleNodeConnection nodeconn = connectionroute[0];
        PathLocation startloc = nodeconn.LocationFrom;
        AddRouteWithinNode(currnode, currloc, startloc);
        for (int index = 0; index < numtrackconnections - 1; ++index)
        {
            LocaleNodeConnection nextconn = connectionroute[index + 1];
            currnode = nodeconn.NodeTo;
            currloc = nodeconn.LocationTo;
            startloc = nextconn.LocationFrom;
            AddRouteWithinNode(currnode, currloc, startloc);
            nodeconn = nextconn;
        }
        currnode = nodeconn.NodeTo;
        currloc = nodeconn.LocationTo;
        AddPathOnArrivalAtNode(currnode, currloc, destloc);

        return true;
    }

    /// <summary>
    /// The ideal-node hint gets the avatar into the destination locale. The last leg then starts
    /// from wherever that left it, either crossing the locale or moving within the node. The return
    /// value reflects only the cross-locale leg.
    /// </summary>
    private bool AddRouteToNodeInDifferentLocale(Building startnode, Building destnode, PathLocation destloc)
    {
        bool foundroute = false;

        PathLocale startlocale = startnode.GetLocale();
        PathLocale destlocale = destnode.GetLocale();
        if (AddRouteToLocale(startnode, destlocale, destloc, destnode))
        {
            foundroute = true;

            Building currnode = NavPath.GetLastPathProvider();
            PathLocation currloc = GetCurrentLocation(currnode);
            if (currnode != destnode)
            {
                AddRouteToNodeInSameLocale(currnode, destnode, destloc);
            }
            else if (currloc != destloc)
            {
                AddRouteWithinNode(currnode, currloc, destloc);
            }
        }
        return foundroute;
    }

    /// <summary>
    /// Lets each route builder continue from where the previous leg ended. A node that did not
    /// provide the last route is assumed to be entered at its centre hub.
    /// </summary>
    private PathLocation GetCurrentLocation(Building node)
    {
        PathLocation currloc = PathLocation.CentreHub;
        if (NavPath.WasLastPathProvidedBy(node))
        {
            currloc = NavPath.GetLastPathDestinationLocation();
        }
        return currloc;
    }

    /// <summary>
    /// Returns false and adds nothing when start and target are the same location.
    /// </summary>
    private bool AddRouteWithinNode(Building node, PathLocation loc, PathLocation dest)
    {
        if (dest != loc)
        {
            List<PathStep> route = node.TraceRoute(loc, dest);
            NavPath.AddRoute(node, route);
            return true;
        }
        return false;
    }

    /// <summary>
    /// destloc is honoured only when it is set and present in the node. Otherwise a destination is
    /// picked at random.
    /// </summary>
    private void AddPathOnArrivalAtNode(Building node, PathLocation arriveloc, PathLocation destloc)
    {
        PathLocation finaldest;
        if (destloc != PathLocation.None && node.ContainsLocation(destloc))
        {
            finaldest = destloc;
        }
        else
        {
            finaldest = this.PickUnspecifiedDestinationUponArrivalAtNode(node, arriveloc);
        }
        AddRouteWithinNode(node, arriveloc, finaldest);
    }

    /// <summary>
    /// Falls back from another non-trunk location on the arrival hub, to any other non-trunk
    /// location, and finally to CentreHub.
    /// </summary>
    private PathLocation PickUnspecifiedDestinationUponArrivalAtNode(Building node, PathLocation arriveloc)
    {
        PathLocation randdest = node.GetRandomOtherNonTrunkLocationOnSameHub(arriveloc);
        if (randdest == PathLocation.None)
        {
            randdest = node.GetRandomOtherNonTrunkLocation(arriveloc);
        }
        if (randdest == PathLocation.None)
        {
            randdest = PathLocation.CentreHub;
        }
        return randdest;
    }

    private void BeginJourney()
    {
        NavPath.StartPath();
        // DestinationPos is set before facing is chosen. Facing is skipped when the point is
        // within 0.01 units (a squared distance of 0.0001), which would give an unreliable
        // direction.
        UpdateDestination();
        if (m_ForcedFacing == Avatar.Facing.Auto)
        {
            Vector3 dir = (DestinationPos - Controller.transform.position);
            if (dir.sqrMagnitude > 0.0001f)
            {
                dir = dir.normalized;
                if (HumanController.LookInDirection_TreeSpace(dir))
                {
                    HumanController.RefreshAnimation();
                }
            }
        }
        HumanController.PlayAnimation("Walk");

    }

    /// <summary>
    /// Within 3 units (a squared distance of 9) the point counts as reached. Between 3 and 6 units
    /// (a squared distance of 36) it counts only if the last step moved away from it. For example,
    /// at 4 units, a negative dot product between the remaining offset and the last movement means
    /// the avatar overshot, so the point is accepted.
    /// </summary>
    private bool HasReachedCurrentDestinationPoint()
    {
        if (m_Destination == DestType.eNone)
        {
            return true;
        }
        Vector3 dir = (DestinationPos - Controller.transform.localPosition);
        float distsq = dir.sqrMagnitude;
        if (distsq < 9.0f)
        {
            return true;
        }
        const float JUST_ABOUT_THERE = 36.0f;
        if (distsq < JUST_ABOUT_THERE)
        {
            float fDot = Vector3.Dot(dir, m_vLastMovement);
            return (fDot < 0.0f);
        }
        return false;
    }

    private void AdjustPositionToDestinationPoint()
    {
        // Only z is snapped to the destination. x and y keep the walked position.
        Vector3 pos = Controller.transform.position;
        pos[2] = DestinationPos[2];
        Controller.transform.position = pos;
    }

    private string PopCachedAnimation()
    {
        return m_CachedAnims.Pop();
    }
    private OscarDirection PopCachedDirection()
    {
        return m_CachedDirections.Pop();
    }

    private bool SetDestinationPos()
    {
        Vector3 vDestPos;
        if (NavPath.GetCurrentPointPosition(out vDestPos))
        {
            // The z value is lowered by a random 0.1 to 0.2, plus the -0.01 offset. For a point at
            // z = 5 with a roll of 0.15, this gives 4.84. The roll is redone on every
            // UpdateDestination.
            vDestPos.z -= UnityEngine.Random.Range(kfMaxTimeDelta, 0.2f);
            DestinationPos = vDestPos + kvPutAvatarInFrontOfDestinationOffset;
            return true;
        }
        return false;
    }

    private void AdvanceNavPath()
    {
        // When the path ends or its next point has no position, the destination is cleared, which
        // also plays Idle.
        NavPath.AdvancePath();
        if (NavPath.IsActive())
        {
            if (!SetDestinationPos())
            {
                ClearDestination();
            }
        }
        else
        {
            ClearDestination();
        }
    }

    private void UpdateDestination()
    {
        switch (m_Destination)
        {
            case DestType.eBuilding:
                DestinationPos = DestinationBuilding.GetObjectPosition() + kvPutAvatarInFrontOfDestinationOffset;
                break;

            // While a point is available, reaching it snaps z and moves to the next point. Losing
            // the point clears the whole destination.
            case DestType.eNavPath:
                if (SetDestinationPos())
                {
                    if (HasReachedCurrentDestinationPoint())
                    {
                        AdjustPositionToDestinationPoint();
                        AdvanceNavPath();
                    }
                }
                else
                {
                    ClearDestination();
                }
                break;
        }
    }

    private void SetAnimationStrings( CharacterCustomisationInstance customisation )
    {
        // Covers the same nine slots as CharacterCustomisationInstance. Slots the random
        // constructor left empty are passed through as null.
        for (int id=0; id<9; ++id)
        {
            HumanController.SetCustomisation((BodyPart)id, customisation.GetBodyPart((BodyPart)id));
        }

        HumanController.SetSkinTone(customisation.GetSkinToneName());
    }
    
    /// <summary>
    /// Clamps only from above. For example, 0.25 becomes 0.1 while 0.016 is kept.
    /// </summary>
    private float LimitTimeDelta(float fDelta)
    {
        if (fDelta > kfMaxTimeDelta)
        {
            return kfMaxTimeDelta;
        }
        else
        {
            return fDelta;
        }
    }

}
