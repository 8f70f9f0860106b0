/*
 * Shows a random sprite at start and cross-fades to a new random sprite on request. A switch
 * clones this object as a child that keeps the old sprite. The clone fades out while the sprite
 * underneath changes, and the child is then destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class BackgroundSwitcher : MonoBehaviour
{
    public List<Sprite> BackgroundSprites;
    private SpriteRenderer TargetSpriteRenderer;
    private static float ANIM_TIME = 0.8f;

	void Start ()
	{
        // With no sprites, TargetSpriteRenderer stays null, and SwitchRandomBackground then does
        // nothing.
        if (BackgroundSprites == null || BackgroundSprites.Count == 0)
        {
            return;
        }

        TargetSpriteRenderer = GetComponent<SpriteRenderer>();
        TargetSpriteRenderer.sprite = BackgroundSprites[Random.Range(0, BackgroundSprites.Count)];
	}

    Sprite RandomSprite(bool different)
    {
        if (different)
        {
            Sprite temp = TargetSpriteRenderer.sprite;
            Sprite res = temp;
            // Redraws until the pick differs from the current sprite. The caller only gets here
            // when there is more than one sprite.
            while (res == temp)
            {
                res = BackgroundSprites[Random.Range(0, BackgroundSprites.Count)];
            }

            return res;
        }
        return BackgroundSprites[Random.Range(0, BackgroundSprites.Count)];
    }

    public void SwitchRandomBackground(bool different)
    {
        // Requiring no children means a fade still in progress blocks another switch. It also
        // keeps the clone free of copied children.
        if (BackgroundSprites.Count > 1 && TargetSpriteRenderer != null && transform.childCount == 0)
        {
            GameObject currentBackGround = Instantiate(gameObject);
            Destroy(currentBackGround.GetComponent<BackgroundSwitcher>());

            currentBackGround.transform.parent = transform;
            currentBackGround.transform.position = transform.position;

            Sequence s = DOTween.Sequence();
            s.Append(currentBackGround.GetComponent<SpriteRenderer>().DOFade(0, ANIM_TIME));
            s.AppendCallback(() =>
            {
                foreach (Transform t in transform)
                {
                    Destroy(t.gameObject);
                }
            });

            TargetSpriteRenderer.sprite = RandomSprite(different);
        }
    }

	void Update ()
	{
	
	}
}
