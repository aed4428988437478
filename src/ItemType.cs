/// <summary>
/// Every kind of item an NPC can ask for or the player can hold.
/// </summary>
public enum ItemType
{
    Apple,
    Yarn,
    TennisBall
}
