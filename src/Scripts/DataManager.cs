/*
 * Loads the game's data into statics when its component wakes, and writes edits back to the saved
 * prefs. Chapters and Status come whole from their saved JSON when it is present, and otherwise
 * from the shipped Chapter file or an empty object. Skills always come from the shipped file, with
 * each lock state overlaid from its own key. Weapons are the shipped entries, each replaced by its
 * saved JSON. The Save methods write those same keys, which the next Awake reads.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class DataManager : MonoBehaviour
{
    public static ChapterParent chapterParent;
    public static Dictionary<int, Skill> skillDic;
    public static Status currentStatus;
    public static List<Weapon> weaponList;

    // Preview prefabs
    public GameObject BladesOfFireSP;
    public GameObject BladesOfIceSP;

    // The shipped data in Resources/Data, overridden by the saved game
    private void Awake()
    {
        chapterParent = JsonUtility.FromJson<ChapterParent>(ObscuredPrefs.GetString("Chapter", LoadData("Chapter")));
        currentStatus = JsonUtility.FromJson<Status>(ObscuredPrefs.GetString("Status", "{}"));

        skillDic = new Dictionary<int, Skill>();
        foreach (Skill skill in JsonUtility.FromJson<SkillParent>(LoadData("Skill")).skills)
        {
            skill.isLocked = ObscuredPrefs.GetBool("Skill Locked " + skill.index, skill.isLocked);
            // A repeated skill index throws, as Dictionary.Add does.
            skillDic.Add(skill.index, skill);
        }

        weaponList = GetWeaponListFromPref();
    }

    private static string LoadData(string fileName)
    {
        return Resources.Load<TextAsset>("Data/" + fileName).text;
    }

    public static List<Weapon> GetWeaponListFromPref()
    {
        return JsonUtility.FromJson<WeaponParent>(LoadData("Weapon")).weapons.ConvertAll(weapon =>
            JsonUtility.FromJson<Weapon>(ObscuredPrefs.GetString("Weapon " + weapon.index, JsonUtility.ToJson(weapon))));
    }

    public static void SaveSkill(Skill skill)
    {
        ObscuredPrefs.SetBool("Skill Locked " + skill.index, skill.isLocked);
    }

    public static void SaveStatus()
    {
        ObscuredPrefs.SetString("Status", JsonUtility.ToJson(currentStatus));
    }

    public static void SaveWeapon(Weapon weapon)
    {
        ObscuredPrefs.SetString("Weapon " + weapon.index, JsonUtility.ToJson(weapon));
    }
}
