using UnityEngine;

namespace Game {
	// Keeps the screen awake while the player is using input.
	// Lets the system sleep setting apply again after a while without input.
	class IncreaseSleepTimeout : MonoBehaviour {

		// 1 minute
		const float lockTimeout = 60.0f;

		float lastInputTime; // last time of input registered; for counting lock timeout
		bool waitForSleep; // set when we're waiting for the system to start actually sleeping
		private static IncreaseSleepTimeout instance;

		/// <summary>
		/// Only the first instance survives scene loads, and later copies destroy themselves.
		/// </summary>
		void Awake() 
		{
			if (instance != null)
			{
				Destroy(gameObject);
				return;
			}
			
			instance = this;
			DontDestroyOnLoad(gameObject);	
			
			lastInputTime = Time.realtimeSinceStartup;	
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		/// <summary>
		/// The idle check runs first, so once 60 seconds pass without touches the system sleep
		/// setting applies. A touch after that brings back NeverSleep.
		/// </summary>
		void Update()
		{
			// allow sleep when not using input
			if(!waitForSleep && Time.realtimeSinceStartup - lastInputTime > lockTimeout)
			{
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
				waitForSleep = true;
				// keep awake when using input
			} else if( Input.touchCount > 0 )
			{
				lastInputTime = Time.realtimeSinceStartup;
				
				if(waitForSleep)
				{
					Screen.sleepTimeout = SleepTimeout.NeverSleep;
					waitForSleep = false;
				}
			}
		}
	}
}
