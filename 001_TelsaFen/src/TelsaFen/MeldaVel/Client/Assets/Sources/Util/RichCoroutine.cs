/*
 * A coroutine that waits for the end of the current frame, then runs an action, skipping null.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Assets.Sources.Util
{
	public static class RichCoroutine
	{
		public static IEnumerator OnNextFrame (Action action)
		{
			yield return new WaitForEndOfFrame ();
            action?.Invoke();
		}
	}
}
