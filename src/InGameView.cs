/// <summary>
/// The in-game screen, shown by GameUI while a hole is loaded.
/// </summary>
public class InGameView : View
{
}
