/*
 * Assembles the hint list that the hint controller runs on. Start first adjusts the hints set in
 * the inspector, then appends a fixed set of new hints, then passes the whole list and HintPeriod
 * to the injected controller, so the adjustment loop never touches the appended hints. Several new
 * hints embed the key bound to an input action, read once through the injected binding reader, so
 * that reader must be injected before Start.
 */
using System.Collections.Generic;
using ArenaMode;
using CustomClasses;
using CustomClasses.InputSystem;
using Svelto.IoC;
using UnityEngine;

public sealed class HintSystemData : MonoBehaviour
{
	public float HintPeriod = 5f;

	public List<Hint> AllHints = new List<Hint>();

	[Inject(true)]
	internal InputBindingReader inputBindingReader { private get; set; }

	[Inject(true)]
	internal HintSystemController hintManager { private get; set; }

	private void Start()
	{
		for (int i = 0; i < AllHints.Count; i++)
		{
			// Hint is a reference type, so changes made through val change the entries in
			// AllHints.
			Hint val = AllHints[i];
			// Only the first inspector hint is changed to stay until the tab menu is entered,
			// whatever it was set to.
			if (i == 0)
			{
				val.DisplayUntilEvent = HintType.EnterTabMenu;
			}
			// Hints triggered by a failed cube placement get the same pulse colour as most of the
			// failure hints appended below.
			if (val.DisplayAfterEvent == HintType.AttemptPlaceCube_NoneLeft || val.DisplayAfterEvent == HintType.AttemptPlaceCube_MultipleGunTypes || val.DisplayAfterEvent == HintType.AttemptPlaceCube_DuplicateDrivingSeat)
			{
				val.PulseColour.r = 0.9f;
				val.PulseColour.g = 0.4f;
				val.PulseColour.b = 0f;
			}
			// Hints that last until returning to the workshop get one more priority point, an
			// extra 120 on both waits and a red channel of 0.1, with green and blue kept.
			if (val.DisplayUntilEvent == HintType.ReturnToWorkshop)
			{
				val.Priority++;
				val.InitialWaitAfterBecomingAvailable += 120f;
				val.IndividualReshowTime += 120f;
				val.PulseColour.r = 0.1f;
			}
		}
		AddNewHints();
		hintManager.SetHintData(AllHints, HintPeriod);
	}

	private void AddNewHints()
	{
		Hint val = new Hint();
		// The colour tags wrap the key name and keywords; the key is whatever is bound when Start
		// runs.
		val.DisplayText = "Push [FF8000]" + inputBindingReader.Get(InputActions.SPOT_AXIS_NAME) + "[-] while aiming at an Enemy to [FF8000]Spot[-] them for [FF8000]You[-] and [FF8000]Your Team[-]";
		// The spot hint is multiplayer only, waits 30 before first showing, reshows after 60 and
		// hides as soon as it is completed.
		val.ShowInDropship = false;
		val.ShowInMultiplayer = true;
		val.ShowInSingleplayer = false;
		val.DisplayUntilEvent = HintType.SpotEnemy;
		val.PauseAfterEvent = HintType.SpotEnemyDisabled;
		val.NeverDisable = false;
		val.HideImmediatleyAfterCompleted = true;
		val.InitialWaitAfterBecomingAvailable = 30f;
		val.IndividualReshowTime = 60f;
		val.Priority = 5;
		AllHints.Add(val);
		// The overclock hint sets no DisplayAfterEvent or PauseAfterEvent, so those keep Hint's
		// defaults, and its pulse colour changes only red and blue.
		val = new Hint();
		val.DisplayText = "Use [FF8000]Plus and Minus[-] buttons or their [FF8000]Numpad equivalent[-] on your keyboard to adjust your Overclock Level";
		val.ShowInDropship = false;
		val.ShowInMultiplayer = false;
		val.ShowInSingleplayer = true;
		val.DisplayUntilEvent = HintType.ShowPracticeOverclockInfo;
		val.NeverDisable = false;
		val.HideImmediatleyAfterCompleted = false;
		val.InitialWaitAfterBecomingAvailable = 0f;
		val.IndividualReshowTime = 60f;
		val.Priority = 4;
		val.PulseColour.r = 0.75f;
		val.PulseColour.b = 0.5f;
		AllHints.Add(val);
		// Priority 25 is the highest among the appended hints; this hint appears after its keybind
		// prompt event and pauses when switcher status is disabled.
		val = new Hint();
		val.DisplayText = "Push [FF8000]" + inputBindingReader.Get(InputActions.OPEN_ROBOT_SWITCHER) + "[-] to open the [FF8000]Robot Selector[-] while in your team's base area.";
		val.ShowInDropship = false;
		val.ShowInMultiplayer = true;
		val.ShowInSingleplayer = true;
		val.DisplayAfterEvent = HintType.ShowRobotSwitcherKeybindPrompt;
		val.DisplayUntilEvent = HintType.RobotSwitcherShown;
		val.PauseAfterEvent = HintType.RobotSwitcherStatusDisabled;
		val.NeverDisable = false;
		val.HideImmediatleyAfterCompleted = true;
		val.Priority = 25;
		val.PulseColour.r = 0.8f;
		val.PulseColour.b = 0.4f;
		AllHints.Add(val);
		// This hint and the next four report failed undo or paint actions: dropship only, priority
		// 2, no initial wait, each triggered by its own failure event, with DisplayUntilEvent
		// Always and PauseAfterEvent SelfShown.
		val = new Hint();
		val.DisplayText = "Could not undo cube removal, none of those cubes left. Visit the [FF8000]Cube Depot[-] to get more.";
		val.ShowInDropship = true;
		val.ShowInMultiplayer = false;
		val.ShowInSingleplayer = false;
		val.DisplayAfterEvent = HintType.AttemptPlaceCube_NoneLeft_OnUndo;
		val.DisplayUntilEvent = HintType.Always;
		val.PauseAfterEvent = HintType.SelfShown;
		val.HideImmediatleyAfterCompleted = false;
		val.InitialWaitAfterBecomingAvailable = 0f;
		val.Priority = 2;
		val.PulseColour.r = 0.9f;
		val.PulseColour.g = 0.4f;
		val.PulseColour.b = 0f;
		// The widget posts ShowSoundEvent as the hint starts showing.
		val.ShowSoundEvent = "BUILD_Kube_Impossible";
		AllHints.Add(val);
		val = new Hint();
		val.DisplayText = "Could not Paint, none of those cubes left. Visit the [FF8000]Cube Depot[-] to get more.";
		val.ShowInDropship = true;
		val.ShowInMultiplayer = false;
		val.ShowInSingleplayer = false;
		val.DisplayAfterEvent = HintType.AttemptPaintCube_NoneLeft;
		val.DisplayUntilEvent = HintType.Always;
		val.PauseAfterEvent = HintType.SelfShown;
		val.HideImmediatleyAfterCompleted = false;
		val.InitialWaitAfterBecomingAvailable = 0f;
		val.Priority = 2;
		val.PulseColour.r = 0.9f;
		val.PulseColour.g = 0.4f;
		val.PulseColour.b = 0f;
		val.ShowSoundEvent = "BUILD_Kube_Impossible";
		AllHints.Add(val);
		val = new Hint();
		val.DisplayText = "Could not Paint, Painting Cubes would result in too much CPU.";
		val.ShowInDropship = true;
		val.ShowInMultiplayer = false;
		val.ShowInSingleplayer = false;
		val.DisplayAfterEvent = HintType.AttemptPaintCube_NotEnoughCpu;
		val.DisplayUntilEvent = HintType.Always;
		val.PauseAfterEvent = HintType.SelfShown;
		val.HideImmediatleyAfterCompleted = false;
		val.InitialWaitAfterBecomingAvailable = 0f;
		val.Priority = 2;
		val.PulseColour.r = 0.9f;
		val.PulseColour.g = 0.4f;
		val.PulseColour.b = 0f;
		// The CPU failure plays a different sound from the other failure hints that set one.
		val.ShowSoundEvent = "KUB_DEMO_fabric_GUI_KubeTooManyUsed";
		AllHints.Add(val);
		// This hint sets no pulse colour or sound, so it keeps Hint's defaults for both.
		val = new Hint();
		val.DisplayText = "Could not Paint, found no cubes to paint over.";
		val.ShowInDropship = true;
		val.ShowInMultiplayer = false;
		val.ShowInSingleplayer = false;
		val.DisplayAfterEvent = HintType.AttemptPaintCube_NoCubesToReplace;
		val.DisplayUntilEvent = HintType.Always;
		val.PauseAfterEvent = HintType.SelfShown;
		val.HideImmediatleyAfterCompleted = false;
		val.InitialWaitAfterBecomingAvailable = 0f;
		val.Priority = 2;
		AllHints.Add(val);
		val = new Hint();
		val.DisplayText = "Could not Paint, held or picked cube is not paintable.";
		val.ShowInDropship = true;
		val.ShowInMultiplayer = false;
		val.ShowInSingleplayer = false;
		val.DisplayAfterEvent = HintType.AttemptPaintCube_NotChassis;
		val.DisplayUntilEvent = HintType.Always;
		val.PauseAfterEvent = HintType.SelfShown;
		val.HideImmediatleyAfterCompleted = false;
		val.InitialWaitAfterBecomingAvailable = 0f;
		val.Priority = 2;
		val.PulseColour.r = 0.9f;
		val.PulseColour.g = 0.4f;
		val.PulseColour.b = 0f;
		val.ShowSoundEvent = "BUILD_Kube_Impossible";
		AllHints.Add(val);
		// The camera hint has the lowest priority of the appended hints, waits 10 first and
		// changes only the blue channel of its pulse colour.
		val = new Hint();
		val.DisplayText = "Push [FF8000]" + inputBindingReader.Get(InputActions.DISABLE_CAMERA) + "[-] to toggle camera centering mode between Camera Cubes or Pilot Seat";
		val.ShowInDropship = false;
		val.ShowInMultiplayer = true;
		val.ShowInSingleplayer = true;
		val.DisplayAfterEvent = HintType.CameraCube_AllowShowTip;
		val.DisplayUntilEvent = HintType.CameraCube_ModeSwitched;
		val.PauseAfterEvent = HintType.CameraCube_DisallowShowTip;
		val.NeverDisable = false;
		val.HideImmediatleyAfterCompleted = false;
		val.InitialWaitAfterBecomingAvailable = 10f;
		val.IndividualReshowTime = 60f;
		val.PulseColour.b = 0.33f;
		val.Priority = 1;
		AllHints.Add(val);
	}
}
