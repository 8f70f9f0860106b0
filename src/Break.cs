using UnityEngine;

/// <summary>
/// A marker in the node container; Playfield activates it once when it passes the checker line.
/// </summary>
public class Break : MonoBehaviour
{
	private bool actived = false;
	public bool Actived { get { return actived; } }

	public virtual void Active()
	{
		actived = true;
	}
}
