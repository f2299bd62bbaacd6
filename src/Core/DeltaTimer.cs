using UnityEngine;
using UnityEditor;

namespace Core
{
	/**
	 * The class to handle the update.
	 */
	public class DeltaTimer
	{
		static double lastTime = 0d;
		
		static float deltaTime = 0f;

		/** @private */
		public static void Update()
		{			
			double currentTime = EditorApplication.timeSinceStartup;
			
			deltaTime = (float)(currentTime - lastTime);
			
			lastTime = currentTime;
			
			// Capped at 0.017 s so a long pause, or the very first call measured from zero, does
			// not produce a large jump.
			if (deltaTime > 0.017f) deltaTime = 0.017f;
		}

		/**
		 * The elapsed time since update has been updated.
		 * 
		 * @return 					Time in seconds.
		 */
		public static float GetDeltaTime()
		{
			return deltaTime; 
		}
	}
}
