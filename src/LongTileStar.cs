using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small star image on a long tile; the breaker bumps it once as it passes. The object is kept
/// (PianoSoundTileLong still hides it later), only its image fades away.
/// </summary>
public class LongTileStar : MonoBehaviour
{
	private bool bumped = false;
	public bool Bumped { get { return bumped; } }

	public void Bump()
	{
		if (bumped)
			return;
		bumped = true;
		GetComponent<Image>().DOFade(0f, Constant.STAR_EFFECT_BASE_SPEED * 2f);
	}
}
