/*
 * Keeps a UI element placed directly below a target rect, separated by a padding. Setup either
 * snaps it there or leaves the move to Update, which eases it toward that spot every frame.
 */
using UnityEngine;

public class GameUIFollowItem : MonoBehaviour
{
	public RectTransform TargetNode;
	public float Padding;

	// Use this for initialization
	void Start ()
	{
	}

	public void Setup(RectTransform targetNode, float padding, bool immediateUpdate)
	{
		TargetNode = targetNode;
		Padding = padding;

		if(immediateUpdate)
		{
            if (TargetNode != null)
            {
                // Target y minus padding minus target height: a target at y -100, 200 tall, with
                // padding 20 puts this element at y -320.
                GetComponent<RectTransform>().anchoredPosition = new Vector2(0, TargetNode.GetComponent<RectTransform>().anchoredPosition.y - Padding - TargetNode.GetComponent<RectTransform>().rect.height);
            }
		}
	}

	void UpdatePosition()
	{
        if (TargetNode != null)
        {
            Vector2 targetPosition = new Vector2(0, TargetNode.GetComponent<RectTransform>().anchoredPosition.y - Padding - TargetNode.GetComponent<RectTransform>().rect.height);
            // Lerp with factor FOLLOW_ITEM_SPEED times deltaTime closes that fraction of the gap
            // each frame. Vector2.Lerp clamps the factor at 1, which gives an instant snap.
            GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(GetComponent<RectTransform>().anchoredPosition, targetPosition, Constant.FOLLOW_ITEM_SPEED * Time.deltaTime);
        }
	}

	// Update is called once per frame
	void Update ()
	{
		UpdatePosition();	
	}
}
