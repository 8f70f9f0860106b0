/*
 * Fades in the lose panel: the panel's own image goes from clear to 75% black, and its "Image" and
 * "Receive" children go from transparent to opaque, all linearly over 0.8 seconds. Quitting fades
 * back to the game UI scene.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class BattleLoseOverPanel : MonoBehaviour {
  // Scene logic
  void Start() {
    GetComponent<Image>().color = new Color(0, 0, 0, 0);
    transform.FindChild("Image").GetComponent<Image>().color = new Color(1, 1, 1, 0);
    transform.FindChild("Receive").GetComponent<Image>().color = new Color(1, 1, 1, 0);
    GetComponent<Image>().DOFade(0.75f, 0.8f).SetEase(Ease.Linear);
    transform.FindChild("Image").GetComponent<Image>().DOFade(1f, 0.8f).SetEase(Ease.Linear);
    transform.FindChild("Receive").GetComponent<Image>().DOFade(1f, 0.8f).SetEase(Ease.Linear);
  }

  #region UI Event
  public void OnQuitClick() {
    NFader.DoFade_GameUIScene();
  }
  #endregion

  void Update() {
  }
}
