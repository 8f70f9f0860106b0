/// <summary>
/// Four plain enum values, one per direction pair, carrying no behaviour.
/// </summary>
public enum ContentPopupStyle
{
	LEFT_RIGHT,
	RIGHT_LEFT,
	UP_DOWN,
	DOWN_UP
}
