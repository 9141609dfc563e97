/// <summary>
/// Called by GameController on every handler in the scene when the game is reset.
/// </summary>
public interface IResetGameHandler
{
    void OnGameReset();
}
