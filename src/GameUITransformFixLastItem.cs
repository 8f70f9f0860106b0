/*
 * Stretches this object's height every frame to end below a chosen last item, keeping the width.
 * With the item at anchored y -300, height 80 and padding 20, the height becomes 400.
 */
using UnityEngine;

public class GameUITransformFixLastItem : MonoBehaviour {
	private RectTransform LastTransform;
	private float EndPadding;

	public void SetLastItem(RectTransform rectTransform, float padding = 0)
	{
		LastTransform = rectTransform;
		EndPadding = padding;
	}

	void Start () {
	}

	void Update ()
	{
		if(LastTransform != null)
		{
			GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x,
			                                                      Mathf.Abs(LastTransform.anchoredPosition.y) + LastTransform.sizeDelta.y + EndPadding);
		}
	}
}
