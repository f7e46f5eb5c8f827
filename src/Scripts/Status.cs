/// <summary>
/// Saved player state, coins and the selected weapon, stored as JSON under Status.
/// </summary>
[System.Serializable]
public class Status
{
    public int currentCoin;
    public int selectedWeaponIndex;
}
