/*
 * Runs a synchronized-shot sequence as a singleton. StartSyncShot looks up squad members and
 * targets by name, then each frame Update records newly marked targets in MarkOrder, gives squad
 * members their targets, counts down once the last slot is filled, and asks ProcessResult for an
 * outcome. The last marked target is the main one: hitting it before the countdown ends is Early,
 * hitting another target is Fail, and waiting past ShootingWindow is Late. A result stays
 * displayed for DisplayTime, then Update stops and hides Background.
 */
using System.Collections.Generic;
using UnityEngine;
using GameClient.Localization.UI;

public class SyncShot : MonoBehaviour, ISingleton
{
	/// <summary>
	/// Pending is only returned by ProcessResult to mean no outcome yet; Update never stores it in
	/// State.
	/// </summary>
	public enum Result
	{
		Inactive,
		Marking,
		Countdown,
		Early,
		Success,
		Fail,
		Late,
		Pending
	}

	public float CountdownTimer = 3f;
	public float DisplayTime = 3f;

	private static SyncShot _Instance;
	private List<InteractiveObject> SquadMembers;
	private List<InteractiveObject> Targets;
	/// <summary>
	/// One slot per target, -1 until filled; slot j holds the index of the j-th target marked, and
	/// the last slot is the main target.
	/// </summary>
	private List<int> MarkOrder;
	private float countdown;
	/// <summary>
	/// How far below zero countdown may fall before the result becomes Late.
	/// </summary>
	public float ShootingWindow;
	private bool Started;
	/// <summary>
	/// Positive only while a final result is shown; when it runs out Update stops the sequence.
	/// </summary>
	private float ShowTimer;

	public GameObject Background;
	public LocalizedText CountdownText;

	public SyncShot.Result State;

	public static SyncShot Instance
	{
		get
		{
			return _Instance;
		}
	}

	private void Awake()
	{
		_Instance = this;
		SingletonList.Add(_Instance);

		Targets = new List<InteractiveObject>();
		SquadMembers = new List<InteractiveObject>();
		MarkOrder = new List<int>();

		State = Result.Inactive;
		Started = false;
		Background.SetActive(false);
		ShowTimer = 0;
	}

	/// <summary>
	/// Clears the static instance so Instance returns null afterwards.
	/// </summary>
	public void Destroy()
	{
		SingletonList.Remove(_Instance);
		_Instance = null;
	}

	private void OnDestroy()
	{
		Destroy();
	}

	private void Update()
	{
		if(Started==false) return;

		if(ShowTimer>0){
			ShowTimer-=ScriptManager.Instance.DeltaTime;
			if(ShowTimer<=0){
				Started = false;
				Background.SetActive(false);
				return;
			}
		}

		// Final states come back from ProcessResult unchanged, so once set they persist until the
		// next StartSyncShot.
		Result CurrentResult = ProcessResult();
		if(CurrentResult!=Result.Pending) State = CurrentResult;
		switch (State)
		{
			case Result.Marking:
				bool FinishedMarking = false;

				// Already recorded targets return 0 and are skipped; a return equal to
				// MarkOrder.Count means the main slot was just filled. Example: with three targets
				// marked in turn, returns are 1, 2, then 3, and 3 ends marking.
				for(int i=0;i<Targets.Count;i++) {
					if(Targets[i].MarkingController.Marked){
						int CurrentOrder = AddMarkedTarget(i);
						if(CurrentOrder>0){
							if(CurrentOrder<MarkOrder.Count)continue;
							FinishedMarking = true;
						}
					}
				}

				if(FinishedMarking){
					State = Result.Countdown;
					countdown = CountdownTimer;

					// Plays the count sound at once and then every second until cancelled at SHOOT
					// or on a result.
					InvokeRepeating("CountdownAudio",0,1);
					CountdownText.SetTemplateText(string.Empty+(int)countdown);
				}

				break;

			case Result.Countdown:
				// Comparing ceilings finds whole-second crossings: countdown going from 2.05 to
				// 1.95 gives Old 3 and New 2, so the text shows 2; New 0 shows SHOOT, and negative
				// values change nothing.
				int Old = Mathf.CeilToInt(countdown);
				countdown -= ScriptManager.Instance.DeltaTime;

				int New = Mathf.CeilToInt(countdown);

				if(Old!=New && New>=0){
					if(New == 0){
						CountdownText.SetTemplateText("$[47:SHOOT]");						
						CancelInvoke("CountdownAudio");
					}else{
						CountdownText.SetTemplateText(string.Empty+New);
					}
				}

				break;
		}
	}

	private SyncShot.Result ProcessResult()
	{
		if(State == Result.Fail || State == Result.Late || State == Result.Early || State == Result.Success) return State;

		// Too late!
		if(countdown < -ShootingWindow){
			CountdownText.SetTemplateText("$[48:LATE]");
			ShowTimer = DisplayTime;

			return Result.Late;
		}


		// Check Main target
		if(MarkOrder[MarkOrder.Count-1]>=0){
			InteractiveObject MainTarget = Targets[MarkOrder[MarkOrder.Count-1]];
			// Any hit-point change on the main target decides: while marking or with countdown
			// above 0 it is Early; otherwise Success only if the target is dead, else Fail.
			if(MainTarget.CurrentHitPoints!= MainTarget.HitPoints){
				CancelInvoke("CountdownAudio");
				if(State!= Result.Countdown || countdown>0){
					CountdownText.SetTemplateText("$[49:EARLY]");
					ShowTimer = DisplayTime;
					return SyncShot.Result.Early;
				}else if(MainTarget.CurrentHitPoints>0){
					CountdownText.SetTemplateText("$[50:FAILED]");
					ShowTimer = DisplayTime;
					return Result.Fail;
				}else{
					StatManager.Instance["SyncShots"].count += 1;
					CountdownText.SetTemplateText("$[51:SUCCESS]");
					ShowTimer = DisplayTime;
					return Result.Success;
				}
			}
		}

		// Shooting wrong target
		for(int i=0;i<Targets.Count;i++){
			if(Targets[i].CurrentHitPoints!= Targets[i].HitPoints){
				CancelInvoke("CountdownAudio");
				CountdownText.SetTemplateText("$[50:FAILED]");
				ShowTimer = DisplayTime;
				return SyncShot.Result.Fail;
			}
		}

		return Result.Pending;
	}

	private int AddMarkedTarget(int targetIndex)
	{
		// Puts targetIndex in the first free slot and returns its one-based position, or 0 if
		// already recorded or no slot is free. Squad member j gets slot j's target, except for the
		// main slot. Example: [-1,-1,-1] with index 2 becomes [2,-1,-1] and returns 1.
		if(!MarkOrder.Contains(targetIndex)){
			for(int j=0;j<MarkOrder.Count;j++){
				if(MarkOrder[j]==-1){
					if(j<MarkOrder.Count-1){ // Last mark is for the main target
						SquadMembers[j].AIController.SetTarget(Targets[targetIndex]);
					}
					MarkOrder[j] = targetIndex;
					return (j+1);
				}
			}
		}
		return 0;
	}

	public bool StartSyncShot(string[] squadMembers, string[] targets)
	{
		Targets.Clear();
		SquadMembers.Clear();
		MarkOrder.Clear();

		bool CanSyncShot = true;
		// Names are looked up in SpawnedInstances; the sequence starts only if every squad member
		// and target is alive and no target with an AlertnessController has reached level 100.
		for(int i=0;i<squadMembers.Length;i++)
		{
			SquadMembers.Add(ScriptManager.Instance.SpawnedInstances[squadMembers[i]]);
			CanSyncShot &= SquadMembers[i].CurrentHitPoints>0;
		}

		for(int i=0;i<targets.Length;i++)
		{
			Targets.Add(ScriptManager.Instance.SpawnedInstances[targets[i]]);
			MarkOrder.Add(-1);

			CanSyncShot &= Targets[i].CurrentHitPoints>0 && (!(Targets[i].AlertnessController!=null) || Targets[i].AlertnessController.AlertnessLevel < 100);
			// Targets are unmarked even when the sequence does not start.
			Targets[i].MarkingController.Unmark();
		}

		if(CanSyncShot){
			ShowTimer = 0;
			countdown = CountdownTimer;
			Started = true;
			State = Result.Marking;

			Background.SetActive(true);
			CountdownText.SetTemplateText(string.Empty);
		}

		return CanSyncShot;
	}

	public bool InProgress()
	{
		// True for Inactive, Marking and Countdown.
		return State!=Result.Late && State!=Result.Success && State!=Result.Early && State!=Result.Fail;
	}

	/// <summary>
	/// Called by name through InvokeRepeating and CancelInvoke.
	/// </summary>
	private void CountdownAudio()
	{
		AudioManager.Instance.PlaySound("ui_count_down");
	}
}
