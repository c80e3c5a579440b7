/*
 * Runs a leap with spawned bombers. The entity plays a take-off animation, slides along x to zero,
 * then spirals around that spot while releasing "BombFrogs" groups from a spawner it owns. It then
 * tweens back to the spiral's centre, shows a landing range marker and lands. OnUpdate steps
 * through the JumpState phases using two shared clocks: m_timer counts up within a phase and
 * m_subtimer counts down to the next release. OnEnter must run first, since it creates the
 * spawner, saves the particle flag and zeroes the spiral.
 */
using UnityEngine;

public class CombatStateJumpAttack : CombatStateBase
{
	private const float cMoveCentre = 1f;

	private const float cCirclingTime = 0.5f;

	private const float cAttackingTime = 5f;

	private const float cLandingTellTime = 2f;

	private const int cNumberOfFrogs = 5;

	private const string cNameOfUnit = "BombFrogs";

	private const float cCirclingSpeed = 1.5f;

	private const float cAttackSpeed = 0.8f;

	private CombatStateJumpAttack.JumpState m_jumpState;

	private SpawnObject m_spawner;

	private CombatPath m_path;

	private float m_timer;

	/// <summary>
	/// Counts down by frame time. Each time it reaches zero in Attacking, one group is released and
	/// 0.8 s is added back, so releases keep a steady 0.8 s beat.
	/// </summary>
	private float m_subtimer;

	/// <summary>
	/// Holds the take-off position until MoveCentre ends. After that it is the spiral centre that
	/// CircleAround offsets from, and the point the landing tween returns to.
	/// </summary>
	private Vector3 m_startPoint;

	private float m_angle;

	private float m_dist;

	private bool m_hadParticles;

	private bool m_outwards = true;

	private bool m_clockwise = true;

	public override void OnEnter(OBROFENState previousState, params object[] args)
	{
		base.OnEnter(previousState, args);
		ScriptableMission currentMission = CombatController.GetInstance().CurrentMission;
		this.m_path = this.m_logic.Path;
		// The spawner is made with ManualRelease, so nothing appears until OnUpdate calls
		// PopGroup. Parenting it at local zero keeps it moving with the entity.
		int spawnerID = currentMission.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "BombFrogs",
			EnemyNumber = 1,
			TotalGroupsToSpawn = cNumberOfFrogs,
			Alliance = this.m_logic.Alliance,
			ManualRelease = true,
			PathName = this.m_logic.Path.name
		});
		this.m_spawner = currentMission.GetSpawner(spawnerID);
		this.m_spawner.transform.parent = this.m_logic.transform;
		this.m_spawner.transform.localPosition = Vector3.zero;
		this.m_logic.DisableNavigation();
		this.m_logic.EnterPlayArea(false);
		this.m_logic.Controller.HideHealthBar();
		this.m_logic.Controller.PlayAnimation("JumpAttack");
		// The particle flag is saved before it is cleared, so OnExit can restore whatever was set
		// before the leap.
		this.m_hadParticles = this.m_logic.SpecialParticles;
		this.m_logic.SpecialParticles = false;
		this.m_jumpState = CombatStateJumpAttack.JumpState.Jump;
		CombatController.GetInstance().TriggerRadiusDamage(0, this.m_logic.ActivePower.Data.rangeEffect, 360, this.m_logic.transform.position, this.m_logic.Alliance, this.m_logic, string.Empty, true, 1);
		this.m_startPoint = this.m_logic.transform.position;
		this.m_dist = (this.m_angle = 0f);
		this.m_timer = (this.m_subtimer = 0f);
		this.m_outwards = true;
		this.m_clockwise = FGRandom.GetRandomBool();
	}

	public override void OnExit(OBROFENState nextState)
	{
		base.OnExit(nextState);
		this.m_logic.ActivateSight(true);
		this.m_logic.SpecialParticles = this.m_hadParticles;
		this.m_spawner = null;
		this.m_path = null;
	}

	public override void OnClear()
	{
		base.OnClear();
		this.m_spawner = null;
		this.m_path = null;
	}

	public override bool ComputeEvent(CombatEvent ev)
	{
		return false;
	}

	public override void OnResume(OBROFENState nextState)
	{
	}

	public override void OnUpdate()
	{
		float deltaTime = App.Instance.GameTimer.GetDeltaTime();
		this.m_timer += deltaTime;
		this.m_subtimer -= deltaTime;
		switch (this.m_jumpState)
		{
		case CombatStateJumpAttack.JumpState.Jump:
			if (this.m_logic.Controller.HasAnimationFinished())
			{
				this.m_timer = 0f;
				this.m_jumpState = CombatStateJumpAttack.JumpState.MoveCentre;
				this.m_logic.Controller.FadeOut(0f, false);
			}
			break;
		case CombatStateJumpAttack.JumpState.MoveCentre:
		{
			// Only x moves, linearly to 0 over cMoveCentre seconds, while y and z stay put.
			// Example: starting at x 300, x is 150 after 0.5 s and 0 after 1 s.
			float t = Mathf.Min(1f, this.m_timer / cMoveCentre);
			this.m_logic.transform.position = new Vector3(Mathf.Lerp(this.m_startPoint.x, 0f, t), this.m_logic.transform.position.y, this.m_logic.transform.position.z);
			if (this.m_timer >= cMoveCentre)
			{
				this.m_timer = 0f;
				this.m_jumpState = CombatStateJumpAttack.JumpState.Attacking;
				this.m_startPoint = this.m_logic.transform.position;
				this.m_subtimer = cAttackSpeed;
			}
			break;
		}
		case CombatStateJumpAttack.JumpState.Circling:
			this.CircleAround(50f, 70f);
			if (this.m_timer >= cCirclingTime)
			{
				this.m_jumpState = CombatStateJumpAttack.JumpState.Attacking;
				this.m_timer = 0f;
				this.m_subtimer = FGRandom.GetRandomFloat();
			}
			break;
		case CombatStateJumpAttack.JumpState.Attacking:
			this.CircleAround(50f, 100f);
			// At most one release happens per frame. With five frogs, releases fall at about 0.8,
			// 1.6, 2.4, 3.2 and 4.0 s, so the spawner empties before the 5 s cAttackingTime and
			// HasGroupsToPop ends the phase.
			if (this.m_subtimer <= 0f)
			{
				CombatGroup combatGroup = this.m_spawner.PopGroup();
				CombatEntity leader = combatGroup.GetLeader();
				leader.ClearStates();
				leader.StartDefaultState(CombatState.Idle);
				// Each frog's leader is reset to Idle and warped to the entity's current spiral
				// position. It is then given a Search there, and Landing is pushed after Search so
				// it runs on top of it.
				leader.MovementController.Warp(this.m_logic.transform.position);
				leader.Push(CombatState.Search, new CombatStateSearchParams(this.m_logic.transform.position));
				leader.Push(CombatState.Animation, new CombatEvent(CombatEventType.Params, "Landing"));
				this.m_subtimer += cAttackSpeed;
			}
			if (this.m_timer >= cAttackingTime || !this.m_spawner.HasGroupsToPop())
			{
				this.m_jumpState = CombatStateJumpAttack.JumpState.LandingTell;
				this.m_timer = 0f;
				this.m_logic.RangeFinder.Colour = App.Instance.GameDB.Combat.EnemyGrenadeRangeColour;
				this.m_logic.RangeFinder.Radius = this.m_logic.ActivePower.Data.rangeEffect;
				this.m_logic.RangeFinder.Show = true;
				// The tween lasts the full cLandingTellTime, so the entity reaches the spiral
				// centre just as the tell ends.
				TweenPosition.Begin(this.m_logic.gameObject, cLandingTellTime, this.m_startPoint);
			}
			break;
		case CombatStateJumpAttack.JumpState.LandingTell:
			if (this.m_timer >= cLandingTellTime)
			{
				this.m_logic.Controller.FadeOut(1f, false);
				this.m_logic.Controller.PlayAnimation("Landing");
				this.m_logic.RangeFinder.Show = false;
				this.m_jumpState = CombatStateJumpAttack.JumpState.Landing;
			}
			break;
		case CombatStateJumpAttack.JumpState.Landing:
			if (this.m_timer > 0.5f && !this.m_logic.EnteredPlayArea)
			{
				this.m_logic.EnterPlayArea(true);
				this.m_logic.ActivateSight(false);
			}
			if (this.m_logic.Controller.HasAnimationFinished())
			{
				// Navigation resumes on the path saved at OnEnter. This state is popped, the stack
				// is cleared to Idle, and a Search is pushed at the landing spot.
				this.m_logic.SetupNavigation(this.m_path, false);
				this.m_logic.Pop();
				this.m_logic.ClearStates();
				this.m_logic.StartDefaultState(CombatState.Idle);
				this.m_logic.Push(CombatState.Search, new CombatStateSearchParams(this.m_logic.transform.position));
			}
			break;
		}
	}

	private void CircleAround(float distance, float angular)
	{
		// The step is frame time times 1.5. In Attacking (50, 100) at 60 fps, the step is 0.025,
		// so the radius grows 1.25 and the heading turns 2.5 degrees per frame.
		float step = App.Instance.GameTimer.GetDeltaTime() * cCirclingSpeed;
		this.m_dist = ((!this.m_outwards) ? (this.m_dist - distance * step) : (this.m_dist + distance * step));
		this.m_angle = ((!this.m_clockwise) ? (this.m_angle - angular * step) : (this.m_angle + angular * step));
		if (this.m_angle > 360f)
		{
			this.m_angle -= 360f;
		}
		if (this.m_angle < 0f)
		{
			this.m_angle += 360f;
		}
		// The radius bounces between 50 and 500: past 500 it turns inward, and under 50 (including
		// the starting 0) it turns outward.
		if (this.m_dist > 500f)
		{
			this.m_outwards = false;
		}
		if (this.m_dist < 50f)
		{
			this.m_outwards = true;
		}
		Vector3 vector = new Vector3(this.m_dist, 0f, 0f);
		Quaternion quaternion = Quaternion.AngleAxis(this.m_angle, Vector3.up);
		this.m_logic.transform.position = this.m_startPoint + quaternion * vector;
	}

	private enum JumpState
	{
		Jump,
		MoveCentre,
		Circling,
		Attacking,
		LandingTell,
		Landing,
		Finished
	}
}
