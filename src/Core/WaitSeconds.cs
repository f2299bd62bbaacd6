/*
 * Enumerator whose MoveNext stays true until the given seconds of editor time pass since
 * construction or Reset, with Current as progress from 0 to 1.
 */
using UnityEngine;
using System.Collections;
using UnityEditor;

namespace Core
{	
	/** IEnumerator(Count up) */
	public class WaitSeconds : System.IDisposable, System.Collections.IEnumerator
	{
		private double startTime;
		private double targetTime;		
		
		public WaitSeconds(double time)
		{
			startTime = EditorApplication.timeSinceStartup;
			targetTime = time;
		}
		
		public void Dispose()
		{
		}

		public object Current
		{
			get
			{
				// A 2-second wait after 0.5 seconds gives 0.25.
				return Mathf.Clamp01((float) ((EditorApplication.timeSinceStartup - startTime) / targetTime));
			}
		}

		public bool MoveNext()
		{
			if (EditorApplication.timeSinceStartup < (startTime + targetTime)) return true;
			return false;
		}
		
		public void Reset()
		{
			startTime = EditorApplication.timeSinceStartup;
		}
	}
}
