using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class LimitedMoves : RestrictionBase
{
	public LimitedMoves()
	{
		Reset();
	}
	
	public int MaximumMoves;
	
	// using a property to allow easier mod with power ups and specitial abilities
	public int AdditionalMoves { get; protected set; }
	public int MaximumMovesWithAdditionalMoves { get { return MaximumMoves + AdditionalMoves;  } }
	
	public override bool IsEnabled()
	{
		// Uses >= so the level fails as soon as the last allowed move is made; with 20 moves and
		// none added, move 20 ends it.
		return LevelManager.Instance.MoveCounter >= MaximumMovesWithAdditionalMoves;
	}
	
	public override string FailMessage()
	{
		return "The maximum number of moves allowed was reached (" + MaximumMovesWithAdditionalMoves + " moves)";
	}
	
	// Only intemded to be used when in the level or after the level ended
	public int MovesLeft 
	{ 
		// Clamped at zero so the display never shows a negative count once the counter passes the
		// limit.
		get { return Math.Max(0, MaximumMovesWithAdditionalMoves - LevelManager.Instance.MoveCounter); } 
	}
	
	public void AddToMaximum(int addMove)
	{
		// Negative values are not rejected, so a caller can also shrink the limit; Reset clears
		// all of it.
		AdditionalMoves += addMove;
	}
	
	public override void Reset()
	{		
		// Only the added moves are cleared; MaximumMoves is configured data and stays as set.
		AdditionalMoves = 0;
	}
	
	public override bool IsCritical()
	{
		// Critical at 3 or fewer moves left, including zero once the limit is hit.
		return MovesLeft <= 3;
	}

}
