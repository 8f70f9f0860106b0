/*
 * Sits on a camera and spawns a child copy of PrototypeObject at the pointer for each left-click
 * or new touch. Mouse input is read off iPhone and Android, and touches are read on them. Copies
 * are never removed here.
 */
using UnityEngine;

public class MouseBumpCamera : MonoBehaviour
{
	private Camera TargetCamera;

	public GameObject PrototypeObject;
	public float Padding = 5f;

	void Start ()
	{
		TargetCamera = GetComponent<Camera>();
	}

	bool IsTouchPlatform ()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
	}

	void Update()
	{
		if(TargetCamera == null) return;

		if(!IsTouchPlatform())
		{
			CheckMouseInput();
		}
		else
		{
			CheckTouchInput();
		}
	}

	void CheckTouchInput()
	{
		int count = Input.touchCount;
		Touch[] touches = Input.touches;

		for(int i = 0; i < count; i ++)
		{
			Touch touch = touches[i];

			if(touch.phase == TouchPhase.Began)
			{
				// Touch effect
				Vector3 pos = TargetCamera.ScreenToWorldPoint(touch.position);
				// The pointer's world point is converted into camera-local space, and its z is
				// replaced with Padding, so the copy sits Padding units in front of the camera.
				pos = transform.InverseTransformPoint(pos);
				pos = new Vector3(pos.x, pos.y, Padding);

				GameObject g = Instantiate(PrototypeObject);
				g.transform.SetParent(transform);
				g.transform.localPosition = pos;
			}
		}
	}


	void CheckMouseInput ()
	{
		if(Input.GetMouseButtonDown(0))
		{
			// Touch effect
			Vector3 pos = TargetCamera.ScreenToWorldPoint(Input.mousePosition);
			pos = transform.InverseTransformPoint(pos);
			pos = new Vector3(pos.x, pos.y, Padding);

			GameObject g = Instantiate(PrototypeObject);
			g.transform.SetParent(transform);
			g.transform.localPosition = pos;
		}
	}
}
