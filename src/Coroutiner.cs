/*
 * Lets static code start a coroutine by hosting it on a new GameObject made for each call.
 */
using System.Collections;
using UnityEngine;

public class Coroutiner
{
	public static Coroutine StartCoroutine(IEnumerator iterationResult)
	{
		GameObject o = new GameObject("Coroutiner");
		CoroutinerInstance obj = o.AddComponent(typeof(CoroutinerInstance)) as CoroutinerInstance;
		return obj.ProcessWork(iterationResult);
	}
}
