using UnityEngine;

/// <summary>
/// Draws a trail under the pointer. Each new touch or left-click spawns a child copy of
/// PrototypeObject that follows the pointer while held. On release, that copy's particle emission
/// is set to zero. Touch copies are tracked by naming them after the finger id, while mouse
/// handling acts on every child of this camera at once.
/// </summary>
public class MouseFollowCamera : MonoBehaviour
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
				pos = transform.InverseTransformPoint(pos);
				pos = new Vector3(pos.x, pos.y, Padding);

				GameObject g = Instantiate(PrototypeObject);
				g.transform.SetParent(transform);
				g.transform.localPosition = pos;
				// The finger id becomes the name so that later Moved and Ended phases for the same
				// finger can find this copy with GameObject.Find.
				g.name = touch.fingerId.ToString();
			}

			if(touch.phase == TouchPhase.Moved)
			{
				// Touch effect
				GameObject exist = GameObject.Find(touch.fingerId.ToString());
				if(exist)
				{
					Vector3 pos = TargetCamera.ScreenToWorldPoint(touch.position);
					pos = transform.InverseTransformPoint(pos);
					pos = new Vector3(pos.x, pos.y, Padding);

					exist.transform.localPosition = pos;
				}
			}

			if(touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
			{
				// Touch effect
				GameObject exist = GameObject.Find(touch.fingerId.ToString());
				if(exist)
				{
					// Renaming first means a later touch that reuses this finger id will not find
					// and move this fading copy.
					exist.name = "Destroyed";

					ParticleSystem ps = exist.GetComponent<ParticleSystem>();
					if(ps)
					{
						ParticleSystem.EmissionModule em = ps.emission;
						// Only emission stops; existing particles are left to finish, and the
						// object is not destroyed here.
						em.rate = 0f;
					}
				}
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

		// Release stops emission on every child, including copies from earlier clicks.
		if(Input.GetMouseButtonUp(0))
		{
			foreach(Transform child in transform)
			{
				ParticleSystem ps = child.GetComponent<ParticleSystem>();
				if(ps)
				{
					ParticleSystem.EmissionModule em = ps.emission;
					em.rate = 0f;
				}
			}
		}

		// This block also runs on the press frame, and it moves every child to the pointer, not
		// only the newest one.
		if(Input.GetMouseButton(0))
		{
			// Touch effect
			Vector3 pos = TargetCamera.ScreenToWorldPoint(Input.mousePosition);
			pos = transform.InverseTransformPoint(pos);
			pos = new Vector3(pos.x, pos.y, Padding);

			foreach(Transform child in transform)
			{
				child.localPosition = pos;
			}
		}
	}
}
