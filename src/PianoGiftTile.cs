/*
 * Turns a tile into a tappable gift. Setup picks the background and item sprites for a gift type
 * and stores the type and value. Update polls mouse or touch input each frame and hit-tests it
 * against the tile's rect through Playfield.GameCamera. A hit passes OnPointerDown's check to
 * Active, which hides the tile and hands the gift type, value and screen position to the Playfield
 * singleton. Tile length is tied to the height of the CoreImg child, which SetLength resizes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PianoGiftTile : PianoTile {
    public Sprite MusicSmallSprite;
    public Sprite MusicBigSprite;
    public Sprite LifeSprite;
    public Sprite DiamondSprite;
    public Sprite RandomSprite;
    public Sprite MusicSmallBg;
    public Sprite MusicBigBg;
    public Sprite LifeBg;
    public Sprite DiamondBg;
    public Sprite RandomBg;

    GiftType TargetGiftType;
    int Value;

    // Use this for initialization
    void Start () {
		
	}
	
    void OnDestroy()
    {
        
    }

	/// <summary>
	/// Does its own hit test on press start; on touch devices each new touch inside the rect
	/// triggers, so several fingers in one frame can call OnPointerDown, which acts only while the
	/// tile is still shown.
	/// </summary>
	void Update () {
        if (GMath.IsTouchPlatform())
        {
            int count = Input.touchCount;
            for (int i = 0; i < count; i++)
            {
                Touch t = Input.GetTouch(i);
                if (t.phase == TouchPhase.Began)
                {
                    if (RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), t.position, Playfield.GameCamera))
                        OnPointerDown();
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), Input.mousePosition, Playfield.GameCamera))
                    OnPointerDown();
            }
        }
	}

    public void Setup(GiftType giftType, int value)
    {
        Image coreImage = transform.FindChild("CoreImg").GetComponent<Image>();
        Image coreItem = transform.FindChild("CoreItem").GetComponent<Image>();
        // A gift type not listed here leaves both sprites as they were, but the type and value are
        // still stored below.
        switch(giftType)
        {
            case GiftType.MUSIC_SMALL:
                coreImage.sprite = MusicSmallBg;
                coreItem.sprite = MusicSmallSprite;
                break;
            case GiftType.MUSIC_BIG:
                coreImage.sprite = MusicBigBg;
                coreItem.sprite = MusicBigSprite;
                break;
            case GiftType.DIAMOND:
                coreImage.sprite = DiamondBg;
                coreItem.sprite = DiamondSprite;
                break;
            case GiftType.LIFE:
                coreImage.sprite = LifeBg;
                coreItem.sprite = LifeSprite;
                break;
            case GiftType.RANDOM:
                coreImage.sprite = RandomBg;
                coreItem.sprite = RandomSprite;
                break;
        }
        TargetGiftType = giftType;
        Value = value;
    }

    public void OnPointerDown()
    {
        if (!UserInteractive || !gameObject.activeSelf)
            return;
        Active();
    }

    public void Active()
    {
        // Hiding comes first, so any further OnPointerDown call for this tile returns early.
        gameObject.SetActive(false);
        // The Playfield gets a screen-space point, converted from the tile's world position
        // through the game camera.
        Vector3 posOnScreen = RectTransformUtility.WorldToScreenPoint(Playfield.GameCamera, transform.position);
        SingletonMono<Playfield>.Instance.UserClickOnGiftTile(TargetGiftType, Value, posOnScreen);
        // Calls the base version directly, so the base length is set to the current CoreImg height
        // without resizing CoreImg again as the override would.
        base.SetLength(TileLength);
    }

    public override float TileLength
    {
        get
        {
            return transform.FindChild("CoreImg").GetComponent<RectTransform>().rect.height;
        }
    }

    public override void SetLength(float length)
    {
        base.SetLength(length);
        // Keeps CoreImg's width from sizeDelta.x and sets only its height; with length 300 the
        // sizeDelta becomes (x, 300).
        transform.FindChild("CoreImg").GetComponent<RectTransform>().sizeDelta = new Vector2(transform.FindChild("CoreImg").GetComponent<RectTransform>().sizeDelta.x, length);
    }
}
