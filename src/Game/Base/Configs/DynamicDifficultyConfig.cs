/*
 * Difficulty table loaded from XML: a list of progress ranges, each holding moves ranges that map
 * to a one-move matching probability.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Base.Configs {

	public class DynamicDifficultyConfig : Config
	{
		public List<ProgressRange> progressRanges;
		
	    /// <summary>
	    /// Both bounds are inclusive and ranges are scanned in list order, so where ranges touch,
	    /// the earlier one wins. Example: progress 50 falls in a 40-60 range and movesProgress 20
	    /// falls in its 0-25 moves range, so that entry's oneMoveMatchingProbability is returned. A
	    /// progress match with no moves match lets the scan go on to later progress ranges, and no
	    /// match at all returns 0.
	    /// </summary>
	    public float GetOneMoveMatchingProbability(float progress, float movesProgress)
	    {
	        for (int i = 0; i < progressRanges.Count; i++)
	        {
	            ProgressRange range = progressRanges[i];

	            if (progress >= range.progressMinValue && progress <= range.progressMaxValue)
	            {
	                for (int j = 0; j < range.movesRanges.Count; j++)
	                {
	                    MovesLeftRange moveRange = range.movesRanges[j];

	                    if (movesProgress >= moveRange.movesLeftMin && movesProgress <= moveRange.movesLeftMax)
	                    {
	                        return moveRange.oneMoveMatchingProbability;
	                    }
	                }
	            }
	        }

	        return 0;
	    }

	    [Serializable]
		public class ProgressRange 
		{
			/// <summary>
			/// Range only sets inspector sliders from 0 to 100; values read from XML are not
			/// clamped.
			/// </summary>
			[Range(0.0f, 100.0f)]
			public float progressMinValue;
			[Range(0.0f, 100.0f)]
			public float progressMaxValue;
		    public List<MovesLeftRange> movesRanges = new List<MovesLeftRange>(5);
        }

		[Serializable]
		public struct MovesLeftRange
		{
			[Range(0.0f, 100.0f)]
			public float movesLeftMin;
			[Range(0.0f, 100.0f)]
			public float movesLeftMax;
	        [Range(0.0f, 100.0f)]
	        public float oneMoveMatchingProbability;
	        [Range(0.0f, 100.0f)]
	        public float guaranteedMatchingProbability;

            public MovesLeftRange(float movesLeftMin, float movesLeftMax, float oneMoveMatchingProbability, float guaranteedMatchingProbability)
			{
				this.movesLeftMax = movesLeftMax;
				this.movesLeftMin = movesLeftMin;
				this.oneMoveMatchingProbability = oneMoveMatchingProbability;
				this.guaranteedMatchingProbability = guaranteedMatchingProbability;
			}
		}		
	}
}
