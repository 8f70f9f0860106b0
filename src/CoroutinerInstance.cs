/*
 * Hosts one coroutine, kept across scene loads, and destroys its own GameObject after the wrapped
 * coroutine finishes.
 */
using System.Collections;
using UnityEngine;

public class CoroutinerInstance : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(this);
	}

	public Coroutine ProcessWork(IEnumerator iterationResult)
	{
		return StartCoroutine(DestroyWhenComplete(iterationResult));
	}

	public IEnumerator DestroyWhenComplete(IEnumerator iterationResult)
	{
		yield return StartCoroutine(iterationResult);
		Destroy(gameObject);
	}
}
