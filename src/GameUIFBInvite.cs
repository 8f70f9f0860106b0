/*
 * Facebook friend-invite panel. It shows the first-invite view or the regular view depending on
 * whether the user has already invited today, and checks again every two seconds. On click it
 * fetches invitable friends, picks a random subset capped by FBConstant.FB_INVITING_MAX and sends
 * them one app request. A successful request grants the invite diamonds only if no invite was
 * recorded today, and then records one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Facebook.Unity;

public class GameUIFBInvite : MonoBehaviour
{
    public RectTransform FirstInvite;
    public RectTransform Invite;

    public Text InviteAward;

    void Start ()
    {
        UpdateInfo();

        StartCoroutine(UpdateInfoProcess());
    }

    void UpdateInfo ()
    {
        if(Singleton<UserDataManager>.Instance.DidUserInviteFBFriendsToday())
        {
            FirstInvite.gameObject.SetActive(false);
            Invite.gameObject.SetActive(true);
        }
        else
        {
            FirstInvite.gameObject.SetActive(true);
            Invite.gameObject.SetActive(false);
        }

        InviteAward.text = "x " + Constant.FB_INVITE_DIAMOND;
    }

    IEnumerator UpdateInfoProcess ()
    {
        // Loops every two seconds while this component exists, so the view changes once the daily
        // flag changes elsewhere.
        while(this != null && gameObject != null)
        {
            yield return new WaitForSeconds(2f);
            UpdateInfo();
        }
    }

    void Update () 
    {
    
    }

    public void OnInviteClick ()
    {
        FBManager.GetInvitableFriends(delegate(List<FBUser> invitableFriends)
        {
            if(invitableFriends != null)
            {
                if(invitableFriends.Count > 0)
                {
                    Debug.Log("Find all invitable friends: " + invitableFriends.Count);

                    // The selected friends are reduced to their IDs, which is the list the app
                    // request takes.
                    var randomSelectedFriends = GMath.RandomSelectedFBUserFromList(invitableFriends, FBConstant.FB_INVITING_MAX);

                    var friendIDs = new List<string>();
                    foreach(var friend in randomSelectedFriends)
                    {
                        friendIDs.Add(friend.ID);
                    }

                    // The result is checked in this order: error, cancel, non-empty raw result as
                    // success, and anything else as failure.
                    FB.AppRequest(Singleton<NLANG>.Instance.GetString("Play piano with me"), friendIDs, null, null, null, null, null, delegate (IAppRequestResult result) {
                        if (!string.IsNullOrEmpty (result.Error)) 
                        {
                            Debug.Log ("Inviting friends failed");
                        } 
                        else if (result.Cancelled) 
                        {
                            Debug.Log ("Inviting friends failed");
                        } 
                        else if (!string.IsNullOrEmpty (result.RawResult)) 
                        {
                            // success!
                            if(!Singleton<UserDataManager>.Instance.DidUserInviteFBFriendsToday())
                            {
                                Singleton<UserDataManager>.Instance.UserChangeDiamond(Constant.FB_INVITE_DIAMOND);
                                Singleton<SoundManager>.Instance.PlaySoundName_Other_Diamond();
                                Singleton<UserDataManager>.Instance.UserInviteFbFriendsToday();

                                // The callback can arrive after this panel is destroyed, so the
                                // view is refreshed only if it still exists.
                                if(this != null && gameObject != null)
                                {
                                    UpdateInfo();
                                }
                            }

                            Debug.Log(result.RawResult);
                        } 
                        else 
                        {
                            Debug.Log ("Inviting friends failed");
                        }
                    });
                }
                else
                {
                    Debug.Log("Not found any invitable friends");
                }
            }
            else
            {
                Debug.Log("Get invitable friends failed");
            }
        });
    }
}
