/// <summary>
/// Receives the loaded save; SaveGameSystem.LoadGame calls it on every handler in the scene.
/// </summary>
public interface ILoadGameHandler
{
    void OnLoad(GameSaveData data);
}
