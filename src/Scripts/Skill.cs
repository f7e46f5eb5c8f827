/// <summary>
/// A serializable skill record from the shipped Skill data; DataManager saves its lock state
/// separately under "Skill Locked " plus its index.
/// </summary>
[System.Serializable]
public class Skill
{
    public enum SKILL_TYPE
    {
        ATTACK,
        DEFENCE
    }

    public int index; // -2 is the Empty skill
    public string name;
    public SKILL_TYPE type;
    public bool isLocked;
    public bool isCoinUnlock;
    public int unlockRuneCount;
    public int unlockCoinCount;
    public string skillImgPath;
}
