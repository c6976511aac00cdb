/*
 * Checks whether a booster was used within the most recent N saved field states of an undo stack.
 * The helper keeps the instance it was given, so it always reads the live stack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Base
{
	public class UndoStackInfoHelper
	{
		/// <summary>
		/// The initial stack is replaced by the constructor argument.
		/// </summary>
		private Stack<PlayerField.FieldState> previousFieldStates = new Stack<PlayerField.FieldState> (30);

		public UndoStackInfoHelper (Stack<PlayerField.FieldState> undoStack)
		{
			previousFieldStates = undoStack;
		}

		public bool WasBoostersOnPreviousMoves (int movesNum)
		{
			bool result = false;
			try {
				if (previousFieldStates.Count > 0) {
					
					// Stack enumeration starts at the most recent push. For example, with movesNum
					// 2 the top state is checked first (counter becomes 2), then the second
					// (counter becomes 3, above 2, so the loop stops). At least the top state is
					// checked even when movesNum is 0.
					int previousStatesNum = 1;
					foreach (var state in previousFieldStates) {
						if (state.undoWithBoosterUsage) {
							result = true;
							break;
						}
						previousStatesNum++;
						if (previousStatesNum > movesNum) {
							break;
						}
					}
				}
			} catch (Exception e) {
				// Any exception is logged and the result found so far is returned.
				Debug.LogError (e);
			}
			return result;
		}
	}

}
