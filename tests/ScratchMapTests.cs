using UnityEngine;
using Xunit;

public class ScratchMapTests
{
	[Fact]
	public void ScratchMap()
	{
		App app = GameFixture.StartNewGame();
		System.Console.WriteLine("SCRATCH step " + (app.TutorialManager.CurrentStep != null ? app.TutorialManager.CurrentStep.Name : "-"));
		app.LRPlayer.NoteReadyToLeaveTree(true);
		if (!app.LRPlayer.IsReadyToLeaveTree()) { Engine.Step(); app.LRPlayer.NoteReadyToLeaveTree(true); }
		System.Console.WriteLine("SCRATCH map " + Engine.RunUntil(() => app.IsInState("Map"), 60f));
		Engine.RunFor(20f);
		System.Console.WriteLine("SCRATCH anim " + MapController.GetInstance().HasMapAnimationRunning());
		app.LRPlayer.GUIStatusBar.Enable(true);
		app.LRPlayer.GUIStatusBar.SetVisible(false);
		app.LRPlayer.GUIStatusBar.SetVisible(true);
		app.SwitchScene("Tree");
		System.Console.WriteLine("SCRATCH back " + Engine.RunUntil(() => app.IsInState("Tree"), 60f));
		var steps = (System.Collections.Generic.List<Tutorial.TutorialStep>)typeof(TutorialManager).GetField("m_tutorialSteps", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(app.TutorialManager);
		int idx = steps.FindIndex(st => st.SceneName == "Map");
		System.Console.WriteLine("SCRATCH mapstep " + idx + " " + steps[idx].Name);
		typeof(TutorialManager).GetField("m_currentStepIndex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(app.TutorialManager, idx);
		app.SwitchScene("Map");
		System.Console.WriteLine("SCRATCH map2 " + Engine.RunUntil(() => app.IsInState("Map"), 60f));
		Engine.RunFor(10f);
		app.SwitchScene("Tree");
		System.Console.WriteLine("SCRATCH back2 " + Engine.RunUntil(() => app.IsInState("Tree"), 60f));
	}
}
