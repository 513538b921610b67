/*
 * Counts time each frame, either down from a start value or up to a limit. It calls a finish
 * callback once when it stops and reports the time on every running frame. Update does nothing
 * until a Start method sets Started, and Paused freezes it.
 */
using UnityEngine;
using System;

public class GameTimer : MonoBehaviour
{
	private Action timeoutCB;
	private Action timeLimitReachCB;
	private Action<float> updateCB;

	public float CurrentTime { get; set; }
	public float MaxTime { get; set; }
	public bool IsChrono { get; set; }
	public bool Started{ get; set; }
	public bool Paused{ get; set; }

	public void StartChrono(float time, Action timeoutCB, Action<float> updateCB)
	{
		this.timeoutCB = timeoutCB;
		this.updateCB = updateCB;

		CurrentTime = time;
		IsChrono = true;

		Paused = false;
		Started = true;
	}

	public void StartTimer(float maxTime, Action timeoutCB, Action<float> updateCB)
	{
		this.timeoutCB = timeoutCB;
		// Only timeLimitReachCB is read in count-up mode.
		this.timeLimitReachCB = timeoutCB;
		this.updateCB = updateCB;

		MaxTime = maxTime;
		CurrentTime = 0;
		IsChrono = false;

		Paused = false;
		Started = true;
	}

	public void Reset()
	{
		timeoutCB = null;
		timeLimitReachCB = null;
		updateCB = null;

		// CurrentTime keeps its last value.
		Started = false;
	}

	void Update()
	{
		if(Started == true && Paused == false)
		{
			if(IsChrono)
			{
				CurrentTime -= Time.deltaTime;
				// Overshoot isn't clamped: 0.01 left minus a 0.02 frame gives -0.01.
				if(CurrentTime <= 0)
				{
					Started = false;
					if(timeoutCB != null)
						timeoutCB();	
				}
			}
			else 
			{
				CurrentTime += Time.deltaTime;
				if(CurrentTime >= MaxTime)
				{
					Started = false;
					if(timeLimitReachCB != null)
						timeLimitReachCB();
				}
			}

			// This also runs on the stopping frame, after the finish callback, with that final
			// value.
			if(updateCB != null)
				updateCB(CurrentTime);
		}
	}
}
