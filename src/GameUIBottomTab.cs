/*
 * Bottom tab bar that forwards tab clicks to GameUI and turns on the effect image of the active
 * tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUIBottomTab : SingletonMono<GameUIBottomTab>
{
    /// <summary>
    /// Stays -1 until Start copies GameUI's saved tab index.
    /// </summary>
    private int currentIndex = -1;
    public Image[] SubEffects;

	void Awake ()
    {
	
	}

    void Start()
    {
        currentIndex = GameUI.LastSessionIndex;
        Refresh();
    }

    void Update ()
    {
	
	}

    public void OnTabClick (int index)
    {
        // A click on the tab that is already active does nothing.
        if(currentIndex == index)
            return;

        Debug.Log("Bottom Tab Click: " + index);
        currentIndex = index;

        if(SingletonMono<GameUI>.Instance)
            SingletonMono<GameUI>.Instance.OnTabClick(index);

        Refresh ();
    }

    void Refresh ()
    {
        // Reads GameUI.LastSessionIndex rather than currentIndex; SubEffects needs at least four
        // entries.
        for(int i = 0; i < 4; i ++)
        {
            if(i == GameUI.LastSessionIndex)
            {
                SubEffects[i].gameObject.SetActive(true);
            }
            else
            {
                SubEffects[i].gameObject.SetActive(false);
            }
        }
    }
}
