/// <summary>
/// None must stay first: Playfield treats default(GameState) as "not set up yet".
/// </summary>
public enum GameState
{
	None,
	Waiting,
	Playing,
	Over,
	Resting
}
