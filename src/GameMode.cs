/// <summary>
/// None must stay first: Playfield treats default(GameMode) as "no mode chosen yet".
/// </summary>
public enum GameMode
{
	None,
	PlayMode,
	BeginnerMode,
	SkilledMode,
	MasterMode,
	BattleMode
}
