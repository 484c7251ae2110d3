using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EHGameState : MonoBehaviour, ISerializable
{
	public List<EHBaseController> PlayerControllers { get; set; } = new List<EHBaseController>();

	public enum EMatchState
	{
		PreGame,
		Intro,
		RoundStart,
		InMatch,
		GamePaused,
		EndRound,
        EndRoundTransition,
        EndMatch,
		EndWinPose,
        EndMatchTransition,
        VictoryScreen
    }

    public UnityAction<EMatchState, EMatchState> OnCurrentGameStateChanged;
	public UnityAction OnResetRound;

	public int TotalRoundsToWin { get; private set; } = 2;
	public const int TotalSecondsInMatch = 99;
	public const int TicksPerSecond = 60;
	public const ushort TotalTicksForMatch = TotalSecondsInMatch * TicksPerSecond;

	// Data that will be saved

	public virtual int TicksRemaining
	{
		get
		{
			return TotalTicksForMatch - r_CurrentFrame;
		}
	}

	public int r_CurrentFrame
	{
		get
		{
			return gameStateHolder.CurrentFrame;
		}
		private set
		{
			gameStateHolder.CurrentFrame = value;
		}
	}

	public int r_CurrentMatchRound
	{
		get
		{
			return gameStateHolder.CurrentMatchRound;
		}
		private set
		{
			gameStateHolder.CurrentMatchRound = value;
		}
	}

	public EMatchState r_MatchState
	{
		get
		{
			return gameStateHolder.MatchState;
		}
		private set
		{
			gameStateHolder.MatchState = value;
		}
	}

	class EHGameStateStateHolder : EHStateHolder
	{
		public int CurrentFrame;
		public int CurrentMatchRound;
		public EMatchState MatchState;
		public UnityAction OnResetRound;
	}

	private EHGameStateStateHolder gameStateHolder = new EHGameStateStateHolder();

	public virtual void InitializeGameState()
	{
	}

	public void TickGameState()
	{
        if (r_MatchState == EMatchState.InMatch)
        {
            r_CurrentFrame++;
        }
    }

	public EHStateHolder SaveStateHolder()
	{
		gameStateHolder.OnResetRound = OnResetRound;
		return gameStateHolder;
	}

	public void LoadStateHolder(EHStateHolder ReloadedState)
	{
		gameStateHolder = (EHGameStateStateHolder)ReloadedState;
		OnResetRound = gameStateHolder.OnResetRound;
	}

    /// <summary>
    /// Sets the current match state only if gamestate is not already in that match state.
    /// <br/>
    /// We need the extra logic to prevent setting the gamestate more than once during frame calculations.
    /// </summary>
    /// <param name="NewGameState">Desired new game state</param>
    /// <param name="ResetControls">Will reset all inputs if true</param>
    public void SetMatchState(EMatchState NewGameState, bool ResetControls = true)
	{
		if(r_MatchState == NewGameState)
		{
			return;
		}

		var OldMatchState = r_MatchState;
		r_MatchState = NewGameState;
		OnCurrentGameStateChanged?.Invoke(NewGameState, OldMatchState);

        if (ResetControls)
        {
			UpdateControllersOnMatchState();
        }
    }

	public void UpdateControllersOnMatchState()
	{
        // reset controls for all players to prevent certain states from not resetting button inputs
        foreach (var Controller in PlayerControllers)
        {
            Controller.AssignButtonInputAtFrame(r_CurrentFrame, EHBaseController.EButtonInput.None);
        }
    }

	#region Utility

	public virtual void AddPlayerController(EHBaseController PlayerController)
	{
		PlayerControllers.Add(PlayerController);
		PlayerController.PlayerNum = (byte)PlayerControllers.Count;
	}

	public EHBaseController GetPlayerControllerByIndex(int PlayerIndex)
	{
		if(PlayerIndex < 0 || PlayerIndex >= PlayerControllers.Count)
		{
			return null;
		}

		return PlayerControllers[PlayerIndex];
	}

	public EHBaseController GetOpponentController(EHBaseController Controller)
	{
		if(PlayerControllers.Count == 0)
		{
			Debug.LogWarning("Controller list has not been initialized yet. You can not retrieve controllers at this point.");
			return null;
		}

		foreach(var PlayerController in PlayerControllers)
		{
			if(PlayerController != Controller)
			{
				return PlayerController;
			}
		}

		return null;
	}

	public void IncrementTotalRounds()
	{
		r_CurrentMatchRound += 1;
		r_CurrentMatchRound = Mathf.Clamp(r_CurrentMatchRound, 0, TotalSecondsInMatch);
	}

	/// <summary>
	/// Called on Round Start
	/// </summary>
	public void ResetForRound()
	{
		r_CurrentFrame = 0;
		OnResetRound?.Invoke();
	}

	// This function will return index of current player in lead, -1 if tied, 0 if player 1 wins and 1 if player 2 wins
	public int GetWinner()
	{
		bool WinnerFound = false;
		int WinnerIndex = 0;

		for(int i = 0; i < PlayerControllers.Count; ++i)
		{
		    if (PlayerControllers[i].PlayerState.r_RoundsWon >= TotalRoundsToWin)
			{
				if (WinnerFound)
				{
					return -1;
				}
				WinnerIndex = i;
				WinnerFound = true;
			}
		}

		return WinnerIndex;
	}

	#endregion
}
