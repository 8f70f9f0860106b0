/*
 * Shows one OLUser's avatar, score and result. SetupWithUser binds the user and loads the avatar
 * only when a URL is present. Update then polls that user every frame to refresh the score and to
 * show X on a loss, V on a win, or neither.
 */
using UnityEngine;
using UnityEngine.UI;

public class OLBarSlot : MonoBehaviour {
	public ImageCacher Avatar;
	public Text Score;
	public Image X;
	public Image V;
	public OLUser TargetUser;

	// Use this for initialization
	void Start () {
		Score.text = "0";
		X.gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
		if (TargetUser != null) {
			Score.text = TargetUser.Score.ToString ();
			if (TargetUser.CurrentState == OLUserState.Lose) {
				X.gameObject.SetActive (true);
				V.gameObject.SetActive (false);
			} else if (TargetUser.CurrentState == OLUserState.Win) {
				X.gameObject.SetActive (false);
				V.gameObject.SetActive (true);
			} else {
				X.gameObject.SetActive (false);
				V.gameObject.SetActive (false);
			}
		}
	}

	public void SetupWithUser(OLUser user)
	{
		TargetUser = user;
		if (TargetUser != null) {
			if (user.OLAvatarURL != null && user.OLAvatarURL.Length > 0) {
				Avatar.SetURL (user.OLAvatarURL, true);
			}
			Score.text = TargetUser.Score.ToString();
		}
	}
}
