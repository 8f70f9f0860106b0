/*
 * Destroys this object once its ParticleSystem has no live particles, checking every second and
 * then waiting 0.2 seconds more. Without a ParticleSystem, nothing runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleAutoDestroyer : MonoBehaviour
{
	ParticleSystem par;

	void Start()
	{
		par = GetComponent<ParticleSystem>();
		if(par)
		{
			StartCoroutine(Process());
		}
	}

	IEnumerator Process()
	{
		while(this != null && gameObject != null)
		{
			yield return new WaitForSeconds(1f);

			if(par && par.particleCount <= 0)
			{
				yield return new WaitForSeconds(0.2f);
				Destroy(par.gameObject);
			}
		}
	}
}
