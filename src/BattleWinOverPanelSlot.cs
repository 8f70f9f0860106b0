/*
 * Shows one user's avatar, name and score in a win slot. A bonus label, if present, shows "x "
 * followed by the same product that OnReceiveClick grants.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BattleWinOverPanelSlot : MonoBehaviour {
  public ImageCacher UserAvatar;
  public Text UserName;
  public Text UserScore;
  public Text BonusDiamondValue;

  void Start() {}
  
  void Update () {
  }

  public void SetupWithUser(OLUser user) {
    UserAvatar.SetURL(user.OLAvatarURL, true);
    UserName.text = user.OLName;
    UserScore.text = user.Score.ToString();
    if (BonusDiamondValue != null) BonusDiamondValue.text = "x " + (Constant.DIAMOND_COST_PER_ONLINE_BATTLE * Constant.ONLINE_MAX_USERS);
  }
}
