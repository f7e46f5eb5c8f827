/// <summary>
/// Saved whole under "Weapon &lt;index&gt;", matched to the shipped list.
/// </summary>
[System.Serializable]
public class Weapon
{
    public int index;
    public int skillIndex1; // -2 Empty, -1 no such slot on this weapon
    public int skillIndex2;
    public int skillIndex3;
}
