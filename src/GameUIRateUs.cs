using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameUIRateUs : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Does nothing if no GameUI instance exists.
    /// </summary>
    public void OnRateUsClick()
    {
        if (SingletonMono<GameUI>.Instance)
        {
            SingletonMono<GameUI>.Instance.GoToRate();
        }
    }
}
