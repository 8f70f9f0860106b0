/*
 * Base tile that holds the interaction flag and the height accessors. Subclasses override
 * TileLength and SetLength to work on a child image instead.
 */
using UnityEngine;

public class PianoTile : MonoBehaviour
{
	protected bool UserInteractive = true;

	
	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public virtual float TileLength
	{
		get
		{
			return GetComponent<RectTransform>().rect.height;
		}
	}
	
	public virtual void SetLength(float length)
	{
		// Keeps the current width and replaces only the height.
		GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, length);
	}
	
    public void SetUserInteractive(bool value)
    {
        UserInteractive = value;
    }
}
