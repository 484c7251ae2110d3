/*
 * Pairs an animation clip with its frame-tagged events and invokes those tagged with a given
 * frame.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class EHAnimClipEvent
{
	public AnimationClip Clip;
	public FAnimationEvent[] AnimationEvents;

	public void PlayEventAtFrame(int Frame)
	{
		foreach (var AnimationEvent in AnimationEvents)
		{
			if (AnimationEvent.EventFrame == Frame)
			{
				AnimationEvent.AnimationEvent?.Invoke();
			}	

			// The scan stops at the first later event, so events listed after it are skipped
			// unless ordered by ascending EventFrame.
			if (AnimationEvent.EventFrame > Frame)
			{
				return;
			}
		}
	}
}
