/*
 * Stores the given collected-skill count in prefs, replacing any earlier value.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class AchievementManager
{
    public static void collectSkillCount(int count)
    {
        ObscuredPrefs.SetInt("Collect Skill Count", count);
    }
}
