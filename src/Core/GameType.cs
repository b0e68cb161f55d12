/*
 * Modes a game session can run in, including tests and the title screen.
 */
namespace JALNERO.Core
{
	public enum GameType
	{
		Campaign,
		Skirmish,
		ScenarioTest,
		UnitTestRandomMap,
		UnitTestHub,
		TitleScreen,
		StrategicMap
	}
}
