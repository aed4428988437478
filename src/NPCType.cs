/// <summary>
/// Picks the special, game-winning request: Yarn for YarnBall, TennisBall otherwise.
/// </summary>
public enum NPCType
{
    YarnBall,
    TennisBall
}
