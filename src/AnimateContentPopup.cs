/*
 * Slides a child named "Content" into or out of view with DOTween and then runs an optional
 * callback. Every call first kills the tweens tagged with this component, so a new open or close
 * replaces one still running. Opening places the content off screen and moves it to local zero.
 * Closing starts it at zero and moves it to the mirrored off-screen point. The off-screen point is
 * 400 units sideways or 700 units vertically, plus half the content's width or height.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class AnimateContentPopup : MonoBehaviour {

	public static float DefaultActionTime = 0.26f;

	public void DoOpenAnim(ContentPopupStyle style, float time, Action callback) {
		Transform content = transform.FindChild("Content");
		if (content == null) {
			Debug.LogWarning("Content not found, popup action failed");
			return;
		}

		// The sequences below are tagged with SetId(this), so this stops any earlier open or close
		// on this popup before its callback fires.
		DOTween.Kill(this);
		// For a style that matches none of the four branches, the content is not repositioned and
		// just tweens from where it is to zero.
		Vector2 from = Vector2.zero;
		if (style == ContentPopupStyle.LEFT_RIGHT) {
			from = new Vector2(-400, 0);
			// With a width of 300 this gives (-400,0) + (-150,0) = (-550,0), which keeps the whole
			// panel past the 400 offset.
			content.GetComponent<RectTransform>().anchoredPosition = from + Vector2.left * content.GetComponent<RectTransform>().rect.width / 2;
		} else if (style == ContentPopupStyle.RIGHT_LEFT) {
			from = new Vector2(400, 0);
			content.GetComponent<RectTransform>().anchoredPosition = from + Vector2.right * content.GetComponent<RectTransform>().rect.width / 2;
		} else if (style == ContentPopupStyle.UP_DOWN) {
			from = new Vector2(0, 700);
			content.GetComponent<RectTransform>().anchoredPosition = from + Vector2.up * content.GetComponent<RectTransform>().rect.height / 2;
		} else if (style == ContentPopupStyle.DOWN_UP) {
			from = new Vector2(0, -700);
			content.GetComponent<RectTransform>().anchoredPosition = from + Vector2.down * content.GetComponent<RectTransform>().rect.height / 2;
		}
		// The callback is appended after the move, so it runs only once the content has arrived,
		// after `time` seconds.
		DOTween.Sequence().SetId(this)
			.Append(content.transform.DOLocalMove(Vector3.zero, time).SetEase(Ease.OutQuad))
			.AppendCallback(() => {
				if (callback != null) {
					callback();
				}
			});
	}

	public void DoCloseAnim(ContentPopupStyle style, float time, Action callback) {
		Transform content = transform.FindChild("Content");
		if (content == null) {
			Debug.LogWarning("Content not found, popup action failed");
			return;
		}
		DOTween.Kill(this);
		// Resetting to centre means a close that interrupts an opening still starts from the
		// resting position.
		content.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		Vector2 to = Vector2.zero;
		if (style == ContentPopupStyle.LEFT_RIGHT) {
			to = new Vector2(400, 0);
			// LEFT_RIGHT enters from the left on open and leaves to the right here, so the content
			// keeps moving in one direction.
			to = to + Vector2.right * content.GetComponent<RectTransform>().rect.width / 2;
		} else if (style == ContentPopupStyle.RIGHT_LEFT) {
			to = new Vector2(-400, 0);
			to = to + Vector2.left * content.GetComponent<RectTransform>().rect.width / 2;
		} else if (style == ContentPopupStyle.UP_DOWN) {
			to = new Vector2(0, -700);
			to = to + Vector2.down * content.GetComponent<RectTransform>().rect.height / 2;
		} else if (style == ContentPopupStyle.DOWN_UP) {
			to = new Vector2(0, 700);
			to = to + Vector2.up * content.GetComponent<RectTransform>().rect.height / 2;
		}
		DOTween.Sequence().SetId(this)
			.Append(content.transform.DOLocalMove(to, time).SetEase(Ease.OutQuad))
			.AppendCallback(() => {
				if (callback != null) {
					callback();
				}
			});
	}
}
