/*
 * Runs a matchmaking popup for an online battle, filled from OLUserManager. Start opens it with an
 * animation and calls Wait, which shows a spinner and, after a random 1.5 to 2 second delay, calls
 * SetupRoom. SetupRoom puts the local user in a random slot and distinct random users in the
 * others, charges the diamond cost and starts a one-second countdown. When the countdown reaches
 * zero, the chosen users are handed to Playfield_BattleMode and the battle scene fades in. Exit
 * stops all coroutines before closing, so a room closed early never starts the battle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameUIOLRoom : MonoBehaviour
{
    /// <summary>
    /// Seconds left before the battle. SetupRoom resets it, and WaitForBattle lowers it by one each
    /// second.
    /// </summary>
    private float _WaitingTime = Constant.ONLINE_ROOM_WAITING_TIME_MAX;
    public RectTransform CircleLoading;
    public GameUIOLRoomSlot[] Slots;
    public NMultiLanguageUIText WaitingText;
    public Button CancelButton;

    /// <summary>
    /// Users in slot order: entry i is shown in Slots[i], and the whole list is handed to the
    /// battle scene.
    /// </summary>
    private List<OLUser> _CurrentUsers;

    // Use this for initialization
    void Start()
    {
        GetComponent<AnimateContentPopup>().DoOpenAnim(ContentPopupStyle.DOWN_UP, AnimateContentPopup.DefaultActionTime, () =>
        {
        });
        Wait();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Wait()
    {
        CircleLoading.gameObject.SetActive(true);
        foreach (GameUIOLRoomSlot slot in Slots)
        {
            slot.gameObject.SetActive(false);
        }
        CancelButton.gameObject.SetActive(true);
        WaitingText.gameObject.SetActive(false);
        StartCoroutine(WaitAndSetup());
    }

    IEnumerator WaitAndSetup()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 2.0f));
        SetupRoom();
    }

    public void SetupRoom()
    {
        CircleLoading.gameObject.SetActive(false);
        foreach (GameUIOLRoomSlot slot in Slots)
        {
            slot.gameObject.SetActive(true);
            slot.Wait();
        }
        _CurrentUsers = new List<OLUser>();

        //Inserting current User
        int myIndex = Random.Range(0, Slots.Length);


        // Holds names already taken by random users; a drawn user whose name repeats is discarded
        // and another is drawn. The local user's slot comes from the int Random.Range, which
        // excludes Slots.Length, so it is a valid index.
        List<string> currentPlayerNames = new List<string>();


        for (int index = 0; index < Slots.Length; index++)
        {
            if (index == myIndex)
            {
                _CurrentUsers.Add(Singleton<OLUserManager>.Instance.UserOfMe());
            }
            else
            {
                while (true)
                {
                    OLUser randUser = Singleton<OLUserManager>.Instance.RandomUser();
                    if (!currentPlayerNames.Contains(randUser.OLName))
                    {
                        _CurrentUsers.Add(randUser);
                        currentPlayerNames.Add(randUser.OLName);
                        break;
                    }
                }
            }
        }

        for (int index = 0; index < Slots.Length; index++)
        {
            Slots[index].SetupWithUser(_CurrentUsers[index]);
        }

        CancelButton.gameObject.SetActive(false);
        WaitingText.gameObject.SetActive(true);

        //Setup waiting time
        _WaitingTime = Constant.ONLINE_ROOM_WAITING_TIME_MAX;

        //Calculate minus Diamond
        SetWaitingTimeValue(_WaitingTime);
        // The diamond cost is charged when the room is shown, not when the battle starts.
        Singleton<UserDataManager>.Instance.UserUseDiamond(Constant.DIAMOND_COST_PER_ONLINE_BATTLE);
        Singleton<SoundManager>.Instance.PlaySoundName_Other_Life();

        StartCoroutine(WaitForBattle());
    }

    void SetWaitingTimeValue(float time)
    {
        WaitingText.SetMultiLanguageValues(new string[] { time.ToString() });
    }

    IEnumerator WaitForBattle()
    {
        // Example starting from 3: after one second the text shows 2, then 1, then 0, and on
        // reaching 0 GoToBattle runs and the loop ends.
        while (_WaitingTime > 0)
        {
            yield return new WaitForSeconds(1.0f);
            _WaitingTime--;
            SetWaitingTimeValue(_WaitingTime);
            if (_WaitingTime == 0)
            {
                GoToBattle();
            }
        }
    }

    void GoToBattle()
    {
        // Go To Battle: change variable attributes first,
        // then change Scene
        Playfield_BattleMode.OLUsers = _CurrentUsers;
        NFader.DoFade_PlayScene_BattleMode();
    }
    #region BUTTON_CLICK
    public void OnCancelClick()
    {
        //Cancel Find Room
        Exit();
    }

    public void Exit()
    {
        StopAllCoroutines();
        GetComponent<AnimateContentPopup>().DoCloseAnim(ContentPopupStyle.UP_DOWN, AnimateContentPopup.DefaultActionTime, () =>
        {
            Destroy(gameObject);
        });
    }

    public void SetupBlur(bool blur)
    {
        if (blur)
        {
            // Black at 0.86 alpha dims what is behind the popup; zero alpha leaves it fully
            // visible.
            GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.86f);
        }
        else
        {
            GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        }
    }
    #endregion
}
