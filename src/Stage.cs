/// <summary>
/// The item types a stage brings into requests and rewards; unlocked once this many trades succeeded in total.
/// </summary>
[System.Serializable]
public class Stage
{
    public ItemType[] types;
    public int tradesToUnlock;
}
