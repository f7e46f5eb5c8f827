/*
 * Manages skill unlocking, purchase, equipping and display, sharing state through
 * DataManager.skillDic, DataManager.weaponList and DataManager.currentStatus. Static helpers
 * unlock skills, persist them through DataManager and refresh the achievement count. RuneManager
 * also uses the static icon and color helpers. Instance methods are called from PlayMaker FSMs and
 * read the chosen skill and slot from FSM variables such as "Skill Index" and "Selected Slot
 * Index". They save changes to prefs, then redraw the slot row and the detail panel. Slot values
 * use -1 for a hidden slot and -2 for the empty skill entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using HutongGames.PlayMaker;
using CodeStage.AntiCheat.ObscuredTypes;

public class SkillManager : MonoBehaviour
{
    /// <summary>
    /// Unlocks every skill that is not coin-bought and whose rune threshold is at most the stored
    /// rune sum. Skills already unlocked pass through UnlockSkill again, which re-saves them and
    /// sets existNewSkill.
    /// </summary>
    public static void UnlockSkillByRune()
    {
        int acquiredRune = 0;
        foreach (Chapter chapter in DataManager.chapterParent.chapters)
        {
            acquiredRune += chapter.acquiredRuneCount;
        }

        foreach (Skill skill in DataManager.skillDic.Values)
        {
            if(skill.unlockRuneCount <= acquiredRune && !skill.isCoinUnlock)
            {
                UnlockSkill(skill);
            }
        }
    }

    /// <summary>
    /// Counts unlocked skills across the whole dictionary and reports the number to
    /// AchievementManager, so it has to run after the lock state changes.
    /// </summary>
    public static void updateCollectSkillCount()
    {
        int acquiredSkill = 0;
        foreach (Skill skill in DataManager.skillDic.Values)
        {
            if (!skill.isLocked)
                acquiredSkill++;
        }

        AchievementManager.collectSkillCount(acquiredSkill);
    }

    /// <summary>
    /// Clears the lock on both the given object and the dictionary entry with the same index, in
    /// case they are separate instances. It then saves, updates the achievement count and raises
    /// the existNewSkill flag.
    /// </summary>
    public static void UnlockSkill(Skill skill)
    {
        skill.isLocked = false;
        DataManager.skillDic[skill.index].isLocked = false;
        DataManager.SaveSkill(skill);
        updateCollectSkillCount();
        ObscuredPrefs.SetBool("existNewSkill", true);
    }

    /// <summary>
    /// Buys the skill named by the FSM's "Skill Index" with coins. An unknown index only logs, and
    /// a short balance sends "Not Enough Coin" without changing anything.
    /// </summary>
    public void BuySkill(PlayMakerFSM skillDetailFSM)
    {
        int skillIndex = skillDetailFSM.FsmVariables.GetFsmInt("Skill Index").Value;    
        Skill selectedSkill = null;
        DataManager.skillDic.TryGetValue(skillIndex, out selectedSkill);

        if (selectedSkill == null)
        {
            Debug.Log("Selected Skill Null - " + skillIndex);
            return;
        }

        if (DataManager.currentStatus.currentCoin < selectedSkill.unlockCoinCount)
        {
            skillDetailFSM.SendEvent("Not Enough Coin");
            return;
        }

        // Coins are deducted and saved before the skill: 500 coins and a price of 300 leave 200.
        // Unlike UnlockSkill, existNewSkill is not set here.
        DataManager.currentStatus.currentCoin -= selectedSkill.unlockCoinCount;
        DataManager.SaveStatus();

        selectedSkill.isLocked = false;
        DataManager.SaveSkill(selectedSkill);
        
        // Redraws the detail panel so it shows the unlocked state, then lets the FSM reset itself.
        ShowSkillDetail(skillDetailFSM);
        skillDetailFSM.SendEvent("Reset");

        updateCollectSkillCount();
    }

    public void ShowPreview(PlayMakerFSM skillDetailFSM)
    {
        int skillIndex = skillDetailFSM.FsmVariables.GetFsmInt("Skill Index").Value;

        // Runs as a coroutine because it pauses for a second and then loads a scene
        // asynchronously.
        StartCoroutine(LoadPreview(skillIndex));
    }

    IEnumerator LoadPreview(int skillIndex)
    {
        // FSMCtrl of In Game UI
        PlayMakerFSM inGameUIFSM = GameObject.Find("In Game UI").GetComponent<PlayMakerFSM>();

        inGameUIFSM.SendEvent("Preview Loading");

        inGameUIFSM.transform.Find("Loading Panel/Panel/Chapter Txt").GetComponent<Text>().text = "Skill Preview";

        Image loadingBGImage = inGameUIFSM.transform.Find("Loading Panel/Panel/BG").GetComponent<Image>();
        PlayMakerFSM loadingBGFSM = inGameUIFSM.transform.Find("Loading Panel/Panel/BG").GetComponent<PlayMakerFSM>();
        loadingBGImage.sprite = loadingBGFSM.FsmVariables.GetFsmObject("Else Sprite").Value as Sprite;

        // A fixed one-second pause with the loading panel shown before the scene load starts.
        yield return new WaitForSeconds(1f);

        // Load Scene Async
        AsyncOperation async = SceneManager.LoadSceneAsync("Preview");

        yield return async;

        // The first weapon in the list gets the previewed skill in slot 1 and -1 in slots 2 and 3,
        // which SetWeaponSkillIcon treats as hidden. The change is made in memory only and is not
        // saved here.
        Weapon usingWeapon = DataManager.weaponList[0];
        usingWeapon.skillIndex1 = skillIndex;
        usingWeapon.skillIndex2 = -1;
        usingWeapon.skillIndex3 = -1;

        Skill skill = null;
        DataManager.skillDic.TryGetValue(skillIndex, out skill);

        // Two skills get an extra object spawned from prefabs held on the DataManager component of
        // this same GameObject.
        if(skill.name.Equals("Blades of Fire"))
        {
            Instantiate(GetComponent<DataManager>().BladesOfFireSP);
        }

        if (skill.name.Equals("Blades of Ice"))
        {
            Instantiate(GetComponent<DataManager>().BladesOfIceSP);
        }

        inGameUIFSM.FsmVariables.GetFsmInt("Weapon Index").Value = usingWeapon.index;

        inGameUIFSM.SendEvent("Load Complete");
    }

    /// <summary>
    /// Puts the selected skill into the selected slot of the equipped weapon. A slot index of 1 or
    /// 2 picks that slot, and any other value picks slot 3.
    /// </summary>
    public void EquipSkillToSlot(PlayMakerFSM skillDetailFSM)
    {
        int selectedSkillIndex = skillDetailFSM.FsmVariables.GetFsmInt("Skill Index").Value;
        Skill selectedSkill = null;
        DataManager.skillDic.TryGetValue(selectedSkillIndex, out selectedSkill);

        if (selectedSkill == null)
        {
            Debug.Log("Selected Skill Null - " + selectedSkillIndex);
            return;
        }

        // Stored before the slots change so that ShowSkillDetail at the end shows this skill as
        // the equipped one.
        skillDetailFSM.FsmVariables.GetFsmInt("Selected Slot Skill Index").Value = selectedSkillIndex;

        Weapon equipedWeapon = GetEquipedWeapon();
        int selectedSlotIndex = skillDetailFSM.FsmVariables.GetFsmInt("Selected Slot Index").Value;
        // A skill may sit in only one slot, so any other slot holding it is set to -2. For
        // example, slots [4, 7, -2] with 7 put into slot 1 become [7, -2, -2].
        if(selectedSlotIndex == 1)
        {
            equipedWeapon.skillIndex1 = selectedSkillIndex;
            if (equipedWeapon.skillIndex2 == selectedSkillIndex)
                equipedWeapon.skillIndex2 = -2;
            if (equipedWeapon.skillIndex3 == selectedSkillIndex)
                equipedWeapon.skillIndex3 = -2;
        }
        else if(selectedSlotIndex == 2)
        {
            equipedWeapon.skillIndex2 = selectedSkillIndex;
            if (equipedWeapon.skillIndex1 == selectedSkillIndex)
                equipedWeapon.skillIndex1 = -2;
            if (equipedWeapon.skillIndex3 == selectedSkillIndex)
                equipedWeapon.skillIndex3 = -2;
        }
        else
        {
            equipedWeapon.skillIndex3 = selectedSkillIndex;
            if (equipedWeapon.skillIndex1 == selectedSkillIndex)
                equipedWeapon.skillIndex1 = -2;
            if (equipedWeapon.skillIndex2 == selectedSkillIndex)
                equipedWeapon.skillIndex2 = -2;
        }

        // After saving, weaponList is reloaded from prefs so the in-memory list matches what was
        // stored before the slots are redrawn.
        DataManager.SaveWeapon(equipedWeapon);

        DataManager.weaponList = DataManager.GetWeaponListFromPref();

        RefreshWeaponSkillSlot(skillDetailFSM);

        ShowSkillDetail(skillDetailFSM);
    }

    // Get Equiped Weapon From Weapon List
    private Weapon GetEquipedWeapon()
    {
        // Matches on selectedWeaponIndex from the current status and returns null when no weapon
        // has that index.
        foreach (Weapon weapon in DataManager.weaponList)
        {
            if (weapon.index == DataManager.currentStatus.selectedWeaponIndex)
            {
                return weapon;
            }
        }

        return null;
    }

    /// <summary>
    /// Resets the slot row to slot 1: it becomes the selected toggle and its skill becomes
    /// "Selected Slot Skill Index". Each slot FSM gets its skill index, and every FSM on the group
    /// is sent "Reset". Returns early when no weapon is equipped.
    /// </summary>
    public void SetWeaponSkillSlot(PlayMakerFSM skillDetailFSM)
    {
        Weapon equipedWeapon = GetEquipedWeapon();

        if (equipedWeapon == null)
            return;

        skillDetailFSM.FsmVariables.GetFsmInt("Selected Slot Skill Index").Value = equipedWeapon.skillIndex1;

        Transform skillSlotGroup = skillDetailFSM.transform.parent.Find("Skill Slot Group");

        Transform skillSlot1 = skillSlotGroup.Find("Skill Slot1");
        Transform skillSlot2 = skillSlotGroup.Find("Skill Slot1 (1)");
        Transform skillSlot3 = skillSlotGroup.Find("Skill Slot1 (2)");

        SetWeaponSkillIcon(equipedWeapon.skillIndex1, skillSlot1);
        SetWeaponSkillIcon(equipedWeapon.skillIndex2, skillSlot2);
        SetWeaponSkillIcon(equipedWeapon.skillIndex3, skillSlot3);

        Toggle firstSkillSlot = skillSlot1.GetComponent<Toggle>();

        firstSkillSlot.isOn = true;
        skillSlot2.GetComponent<Toggle>().isOn = false;
        skillSlot3.GetComponent<Toggle>().isOn = false;

        // Makes the toggle group treat slot 1 as its active toggle after isOn was set directly.
        skillSlotGroup.GetComponent<ToggleGroup>().NotifyToggleOn(firstSkillSlot);

        skillSlot1.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmInt("Skill Index").Value = equipedWeapon.skillIndex1;
        skillSlot2.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmInt("Skill Index").Value = equipedWeapon.skillIndex2;
        skillSlot3.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmInt("Skill Index").Value = equipedWeapon.skillIndex3;

        PlayMakerFSM[] skillSlotFSMs = skillSlotGroup.GetComponents<PlayMakerFSM>();
        foreach (PlayMakerFSM fsm in skillSlotFSMs)
        {
            fsm.SendEvent("Reset");
        }
    }

    /// <summary>
    /// Redraws the three slot icons and their FSM skill indices like SetWeaponSkillSlot, but leaves
    /// the toggle selection and the selected slot skill index unchanged.
    /// </summary>
    public void RefreshWeaponSkillSlot(PlayMakerFSM skillDetailFSM)
    {
        Weapon equipedWeapon = GetEquipedWeapon();

        if (equipedWeapon == null)
            return;

        Transform skillSlotGroup = skillDetailFSM.transform.parent.Find("Skill Slot Group");

        Transform skillSlot1 = skillSlotGroup.Find("Skill Slot1");
        Transform skillSlot2 = skillSlotGroup.Find("Skill Slot1 (1)");
        Transform skillSlot3 = skillSlotGroup.Find("Skill Slot1 (2)");

        SetWeaponSkillIcon(equipedWeapon.skillIndex1, skillSlot1);
        SetWeaponSkillIcon(equipedWeapon.skillIndex2, skillSlot2);
        SetWeaponSkillIcon(equipedWeapon.skillIndex3, skillSlot3);

        skillSlot1.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmInt("Skill Index").Value = equipedWeapon.skillIndex1;
        skillSlot2.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmInt("Skill Index").Value = equipedWeapon.skillIndex2;
        skillSlot3.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmInt("Skill Index").Value = equipedWeapon.skillIndex3;
    }

    /// <summary>
    /// A slot is hidden for -1 or for any index missing from skillDic. Other values, including -2
    /// when the dictionary holds an empty entry, are drawn by SetSkillIcon.
    /// </summary>
    private void SetWeaponSkillIcon(int skillIndex, Transform skillSlot)
    {
        if(skillIndex == -1)
        {
            skillSlot.gameObject.SetActive(false);
            return;
        }

        skillSlot.gameObject.SetActive(true);

        Skill skill = null;
        DataManager.skillDic.TryGetValue(skillIndex, out skill);

        if (skill == null)
        {
            skillSlot.gameObject.SetActive(false);
            return;
        }

        SetSkillIcon(skillSlot, skill);
    }

    /// <summary>
    /// Fills the detail panel for the FSM's "Skill Index" and chooses which of the equip, equipped,
    /// rune-lock and coin-lock panels is active.
    /// </summary>
    public void ShowSkillDetail(PlayMakerFSM skillDetailFSM)
    {
        int skillIndex = skillDetailFSM.FsmVariables.GetFsmInt("Skill Index").Value;

        // -2 is replaced by the last unlocked, non-empty skill in skillDic enumeration order, or
        // by 0 if none is unlocked. The result is written back to the FSM.
        if(skillIndex == -2)
        {
            int lastUnlockedSkillIndex = 0;
            foreach (Skill skill in DataManager.skillDic.Values)
            {
                if(!skill.isLocked && skill.index != -2)
                {
                    lastUnlockedSkillIndex = skill.index;
                }
            }

            skillIndex = lastUnlockedSkillIndex;
            skillDetailFSM.FsmVariables.GetFsmInt("Skill Index").Value = skillIndex;
        }

        int selectedSlotSkillIndex = skillDetailFSM.FsmVariables.GetFsmInt("Selected Slot Skill Index").Value;

        Transform skillIconTransform = skillDetailFSM.transform.Find("Detail/Skill");
        Transform equipPanel = skillDetailFSM.transform.Find("Detail/Equip Panel");
        Transform equipedPanel = skillDetailFSM.transform.Find("Detail/Equiped Panel");
        Transform runeLockPanel = skillDetailFSM.transform.Find("Detail/Rune Lock Panel");
        Transform coinLockPanel = skillDetailFSM.transform.Find("Detail/Coin Lock Panel");

        Transform skillSlot1 = skillDetailFSM.transform.parent.Find("Skill Slot Group/Skill Slot1");
        Transform skillSlot2 = skillDetailFSM.transform.parent.Find("Skill Slot Group/Skill Slot1 (1)");
        Transform skillSlot3 = skillDetailFSM.transform.parent.Find("Skill Slot Group/Skill Slot1 (2)");

        Skill selectedSkill = null;
        DataManager.skillDic.TryGetValue(skillIndex, out selectedSkill);

        Skill equipedSkill = null;
        DataManager.skillDic.TryGetValue(selectedSlotSkillIndex, out equipedSkill);

        // For an unknown index only the icon is hidden, and the panels keep their previous state.
        if (selectedSkill == null)
        {
            skillIconTransform.gameObject.SetActive(false);
            return;
        }

        SetSkillIcon(skillIconTransform, selectedSkill);

        skillDetailFSM.transform.Find("Detail").GetComponent<Image>().color = getSkillColor(selectedSkill.type);
        skillDetailFSM.transform.Find("Detail/Detail Text").GetComponent<Text>().text = PrefsLoader.GetStringByLanguage(selectedSkill.name);

        skillSlot1.Find("Pin").GetComponent<Image>().color = getSkillColor(selectedSkill.type);
        skillSlot2.Find("Pin").GetComponent<Image>().color = getSkillColor(selectedSkill.type);
        skillSlot3.Find("Pin").GetComponent<Image>().color = getSkillColor(selectedSkill.type);

        // Locked skills show the coin price or the rune threshold, so a threshold of 20 reads "x
        // 20 Unlock". Unlocked skills show as equipped when they match the selected slot's skill,
        // and show the equip panel otherwise.
        if (selectedSkill.isLocked)
        {
            if (selectedSkill.isCoinUnlock)
            {
                equipPanel.gameObject.SetActive(false);
                equipedPanel.gameObject.SetActive(false);
                runeLockPanel.gameObject.SetActive(false);
                coinLockPanel.gameObject.SetActive(true);
                coinLockPanel.Find("Buy Btn/Text").GetComponent<Text>().text = selectedSkill.unlockCoinCount.ToString();
            }
            else
            {
                equipPanel.gameObject.SetActive(false);
                equipedPanel.gameObject.SetActive(false);
                runeLockPanel.gameObject.SetActive(true);
                coinLockPanel.gameObject.SetActive(false);
                runeLockPanel.Find("Text").GetComponent<Text>().text = "x " + selectedSkill.unlockRuneCount.ToString() + " Unlock";
            }
        }
        else
        {
            if (skillIndex == -2) // Empty
            {
                equipPanel.gameObject.SetActive(false);
                equipedPanel.gameObject.SetActive(false);
                runeLockPanel.gameObject.SetActive(false);
                coinLockPanel.gameObject.SetActive(false);
            }
            else
            {
                if (selectedSlotSkillIndex == skillIndex)
                {
                    equipPanel.gameObject.SetActive(false);
                    equipedPanel.gameObject.SetActive(true);
                    runeLockPanel.gameObject.SetActive(false);
                    coinLockPanel.gameObject.SetActive(false);
                }
                else
                {
                    equipPanel.gameObject.SetActive(true);
                    equipedPanel.gameObject.SetActive(false);
                    runeLockPanel.gameObject.SetActive(false);
                    coinLockPanel.gameObject.SetActive(false);
                }
            }
            
        }
    }

    /// <summary>
    /// Draws a list icon for the FSM's "Skill Index". The icon is hidden for unknown indices, and
    /// its name text turns grey (160, 160, 160) when the skill is locked.
    /// </summary>
    public void GetSkillInfo(PlayMakerFSM skillIconFSM)
    {
        Transform thisTransform = skillIconFSM.transform;
        int skillIndex = skillIconFSM.FsmVariables.GetFsmInt("Skill Index").Value;

        Skill skill = null;
        DataManager.skillDic.TryGetValue(skillIndex, out skill);

        if (skill == null)
        {
            thisTransform.gameObject.SetActive(false);
            return;
        }

        SetSkillIcon(thisTransform, skill);

        if(skill.isLocked)
        {
            thisTransform.transform.Find("Text").GetComponent<Text>().color = FsmJSUtility.ConvertColor(160f, 160f, 160f, 255f);
        }
        else
        {
            thisTransform.transform.Find("Text").GetComponent<Text>().color = FsmJSUtility.ConvertColor(255f, 255f, 255f, 255f);
        }
    }

    /// <summary>
    /// Shared by both managers to draw a skill icon. The back takes the type color, or black for
    /// the -2 empty entry, and the overlays depend on lock state.
    /// </summary>
    public static void SetSkillIcon(Transform skillIcon, Skill skill)
    {
        if(skill.index == -2)
        {
            skillIcon.transform.Find("Back").GetComponent<Image>().color = FsmJSUtility.ConvertColor(0f, 0f, 0f, 255f);
        }
        else
        {
            skillIcon.transform.Find("Back").GetComponent<Image>().color = getSkillColor(skill.type);
        }
        
        // Every sprite under Resources/Images/UI/skill_icon is loaded on each call and matched by
        // name against skillImgPath. If none matches, the previous sprite stays.
        Sprite[] allSkillIcons = Resources.LoadAll<Sprite>("Images/UI/skill_icon");
        foreach (Sprite sprite in allSkillIcons)
        {
            if(sprite.name.Equals(skill.skillImgPath))
            {
                skillIcon.transform.Find("Skill Icon").GetComponent<Image>().sprite = sprite;
                break;
            }
        }

        // Unlocked hides all overlays, coin-locked shows the cover and the lock, and rune-locked
        // shows the cover and the rune panel.
        if(!skill.isLocked)
        {
            skillIcon.transform.Find("Front").gameObject.SetActive(false);
            skillIcon.transform.Find("Lock").gameObject.SetActive(false);
            skillIcon.transform.Find("Rune Panel").gameObject.SetActive(false);
        }
        else
        {
            if(skill.isCoinUnlock)
            {
                skillIcon.transform.Find("Front").gameObject.SetActive(true);
                skillIcon.transform.Find("Lock").gameObject.SetActive(true);
                skillIcon.transform.Find("Rune Panel").gameObject.SetActive(false);
            }
            else
            {
                skillIcon.transform.Find("Front").gameObject.SetActive(true);
                skillIcon.transform.Find("Lock").gameObject.SetActive(false);
                skillIcon.transform.Find("Rune Panel").gameObject.SetActive(true);
            }
        }

        // The name label is optional, so icons without a Text child are left as they are.
        Transform skillNameTransform = skillIcon.transform.Find("Text");

        if(skillNameTransform != null)
        {
            skillNameTransform.GetComponent<Text>().text = skill.name;
        }
    }

    /// <summary>
    /// Maps ATTACK to (255, 77, 77) and DEFENCE to (67, 220, 255); every other type falls through
    /// to (255, 158, 62).
    /// </summary>
    public static Color getSkillColor(Skill.SKILL_TYPE skillType)
    {
        Color skillColor;

        if (skillType == Skill.SKILL_TYPE.ATTACK)
        {
            skillColor = FsmJSUtility.ConvertColor(255f, 77f, 77f, 255f);
        }
        else if (skillType == Skill.SKILL_TYPE.DEFENCE)
        {
            skillColor = FsmJSUtility.ConvertColor(67f, 220f, 255f, 255f);
        }
        else
        {
            skillColor = FsmJSUtility.ConvertColor(255f, 158f, 62f, 255f);
        }

        return skillColor;
    }
}
