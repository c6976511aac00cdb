/*
 * Keeps the session score together with a stack of earlier values for undo. Changes are reported
 * through ScoresChanged after an optional delay.
 */
using System;
using System.Collections.Generic;

namespace Game.Base
{
    public static class ScoresManager
    {
        public static int Scores
        {
            get { return scores; }
        }

        public static void Init()
        {
            scores = 0;
            scoresValueHistory.Clear();
        }

        public static void WriteScoresBeforeMove()
        {
            scoresValueHistory.Push(scores);
        }

        public static void UndoScores(int moves)
        {
            // Each step pops one saved value. With history 10 then 25 on top, UndoScores(2) leaves
            // 10. The loop stops early once the history is empty.
            for (int i = 0; i < moves && scoresValueHistory.Count > 0; ++i)
            {
                scores = scoresValueHistory.Pop();
            }
        }

        public static void AddScores(int scoresToAdd, float delayBeforeDisplayOnProgressBar = 0)
        {
            if (scoresToAdd == 0)
            {
                return;
            }

            scores += scoresToAdd;
            // The listener gets the score as it stands when the callback runs, so several pending
            // adds may all report the same final total.
            Helpers.Invoke(() =>
            {
                if (scoresToAdd != 0 && ScoresChanged != null)
                {
                    ScoresChanged(scores);
                }
            }, delayBeforeDisplayOnProgressBar);
        }

        public static Action<int> ScoresChanged;

        private static Stack<int> scoresValueHistory = new Stack<int>();
        private static int scores;
    }
}
