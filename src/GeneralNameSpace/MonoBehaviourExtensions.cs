using System;
using System.Collections;
using UnityEngine;

namespace GeneralNameSpace
{
	/// <summary>
	/// Timed helpers that run as coroutines of the behaviour they are called on, so they stop with it.
	/// </summary>
	public static class MonoBehaviourExtensions
	{
		/// <summary>
		/// Runs the action once, after the delay in scaled seconds.
		/// </summary>
		public static void CustomInvoke(this MonoBehaviour behaviour, Action action, float delay)
		{
			behaviour.StartCoroutine(InvokeAfter(action, delay));
		}

		/// <summary>
		/// Fades the renderers' alpha to zero over the duration, then calls done.
		/// </summary>
		public static void CustomFadeOut(this MonoBehaviour behaviour, SpriteRenderer[] renderers, float duration, Action done)
		{
			behaviour.StartCoroutine(FadeOut(renderers, duration, done));
		}

		/// <summary>
		/// True when the value lies between min and max, both ends included.
		/// </summary>
		public static bool IsWithin(this float value, float min, float max)
		{
			return value >= min && value <= max;
		}

		static IEnumerator InvokeAfter(Action action, float delay)
		{
			yield return new WaitForSeconds(delay);
			action();
		}

		static IEnumerator FadeOut(SpriteRenderer[] renderers, float duration, Action done)
		{
			float[] alphas = Array.ConvertAll(renderers, item => item.color.a);
			for (float timer = 0; timer < duration; timer += Time.deltaTime)
			{
				for (int i = 0; i < renderers.Length; i++)
				{
					Color color = renderers[i].color;
					color.a = alphas[i] * (1 - timer / duration);
					renderers[i].color = color;
				}
				yield return null;
			}
			Array.ForEach(renderers, item => { Color color = item.color; color.a = 0; item.color = color; });
			done();
		}
	}
}
