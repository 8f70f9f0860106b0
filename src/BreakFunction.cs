using UnityEngine.Events;

/// <summary>
/// Runs its callback once, when it is activated.
/// </summary>
public class BreakFunction : Break
{
	private UnityAction callback;

	public void SetCallbackFunction(UnityAction callback)
	{
		this.callback = callback;
	}

	public override void Active()
	{
		if (Actived)
			return;
		base.Active();
		if (callback != null)
			callback();
	}
}
