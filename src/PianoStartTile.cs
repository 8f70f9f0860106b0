/*
 * Handles the tile tapped to begin play: the first tap or click inside it dims the tile and its
 * label and tells Playfield the start tile was clicked. It derives from PianoTile directly and
 * keeps its own IsActived flag.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PianoStartTile : PianoTile
{
	public bool IsActived = false;

	public Sprite EnabledSprite;

	void Start()
	{
	}

    void OnDestroy()
    {
    }

	void Update()
	{

		// Input is polled only until the tile is activated.
		if (!IsActived)
		{
			if (GMath.IsTouchPlatform())
			{
                for (int i = 0; i < Input.touchCount; ++i)
				{
					Touch theTouch = Input.GetTouch(i);
					if (theTouch.phase == TouchPhase.Began)
					{
						if(RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), theTouch.position, Playfield.GameCamera))
						{
                            OnPointerDown();
						}
					}
				}

			}
			else
			{
				if (Input.GetMouseButtonDown(0))
				{
					if (RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), Input.mousePosition, Playfield.GameCamera))
					{
                        OnPointerDown();
					}
				}
			}
		}
	}

    public void OnPointerDown()
    {
        if (!UserInteractive)
        {
            return;
        }

        if (!IsActived)
        {
            Active();
        }
    }

    public void Active()
    {
        if (!IsActived)
        {
            // Set before anything else, so a second touch in the same frame finds the tile already
            // active.
            IsActived = true;
       

            SetUserInteractive(false);

            SetStateDisable();
                 
            Playfield.Instance.UserClickStartTile();
        }      
    }

	void SetStateEnable()
	{
		GetComponent<Image>().sprite = EnabledSprite;
	}
	
	public void SetStateDisable()
	{
		GetComponent<Image>().sprite = null;
		GetComponent<Image>().color = new Color(0, 0, 0, 0.3f);
		GetComponent<Image>().DOFade(0.1f, 0.2f);
		// The child Text label is dimmed to translucent white and faded to 0.1 alpha alongside the
		// image.
		transform.FindChild("Text").GetComponent<Text>().color = new Color(1, 1, 1, 0.3f);
		transform.FindChild("Text").GetComponent<Text>().DOFade(0.1f, 0.2f);
	}

	public void OnPointerUp()
	{
		if (!UserInteractive)
		{
			return;
		}
	}
}
