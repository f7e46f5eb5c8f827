/// <summary>
/// A serializable chapter record: its level count and the runes acquired so far.
/// </summary>
[System.Serializable]
public class Chapter
{
    public int totalLevelCount;
    public int acquiredRuneCount;
}
