/*
 * Polls InhouseSDK once per second for this object's lifetime. It shows the watch button when a
 * video ad is available and the loading marker otherwise. A click runs the SDK's ad flow and
 * grants DIAMOND_WATCH_VIDEO diamonds with a sound only when the result is Finished.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;

public class GameUIVideoWatch : MonoBehaviour {
	public RectTransform WatchButton;
	public RectTransform Loading;

	void Start () {
		StartCoroutine(CheckVideoStatus());
	}

	public void OnVideoWatchClick()
	{
		if(InhouseSDK.Instance.IsThereAnyVideoAd())
		{
			InhouseSDK.Instance.ShowVideoAdFlow((result)=>{
				if(result == VideoAdResult.Finished)
				{
					Singleton<UserDataManager>.Instance.UserChangeDiamond(Constant.DIAMOND_WATCH_VIDEO);
					Singleton<SoundManager>.Instance.PlaySoundName_Other_Diamond();
				}
			});
		}
	}

	IEnumerator CheckVideoStatus()
	{
		while(this != null && gameObject != null)
		{
			if(InhouseSDK.Instance.IsThereAnyVideoAd())
			{
				WatchButton.gameObject.SetActive(true);
				Loading.gameObject.SetActive(false);
			}
			else
			{
				WatchButton.gameObject.SetActive(false);
				Loading.gameObject.SetActive(true);
			}

			yield return new WaitForSeconds(1f);
		}
	}
}
