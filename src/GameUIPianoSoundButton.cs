/*
 * On Awake, adds a click listener that plays a random piano sound, but only if this object has a
 * Button.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameUIPianoSoundButton : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        if (GetComponent<Button>())
        {
            GetComponent<Button>().onClick.AddListener(() =>
            {
                Singleton<SoundManager>.Instance.PlayRandomPianoSound();
            });
        }
    }
}
