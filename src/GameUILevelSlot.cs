/*
 * Shows one level reward, picking the icon sprite and formatting the value according to the award
 * type.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GameUILevelSlot : MonoBehaviour
{
    public Image AwardTypeImage;
    public Text AwardValueText;
    public Sprite MusicTypeSprite;
    public Sprite SongTypeSprite;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// For Music, value must be a boxed int, shown as "x 3"; for Song, it must be a string. A
    /// different runtime type makes the cast throw. SetNativeSize resizes the icon to the chosen
    /// sprite.
    /// </summary>
    public void SetupWithAward(LevelAwardType type, object value)
    {
        if (type == LevelAwardType.Music)
        {
            AwardTypeImage.sprite = MusicTypeSprite;
            AwardValueText.text = "x " + (int)value;
        }

        if (type == LevelAwardType.Song)
        {
            AwardTypeImage.sprite = SongTypeSprite;
            AwardValueText.text = (string)value;
        }

        AwardTypeImage.SetNativeSize();
    }
}
