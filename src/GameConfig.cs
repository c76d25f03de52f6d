/// <summary>
/// Game-wide settings, held by GameManager.gameConfig.
/// </summary>
public class GameConfig
{
}
