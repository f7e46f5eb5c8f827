/*
 * Sums rune progress over every chapter in DataManager.chapterParent and drives the in-game
 * PlayMaker UI from it. The two check methods compare collected runes with the total level count.
 * They answer the FSM with either a "Collect All Rune" or a "False" event. ShowGetRunePanel writes
 * the new count into the rune panel, then either unlocks the next rune-gated skill or shows how
 * many runes remain until one. No state is kept between calls, and every method recomputes the
 * totals from chapter data.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using HutongGames.PlayMaker;
using UnityEngine.UI;

public class RuneManager : MonoBehaviour
{
    public void CheckAllRunesCollect(PlayMakerFSM inGameUIFSM)
    {
        // The total is the sum of chapter level counts, so each level counts as one available
        // rune.
        int acquiredRune = 0;
        int totalRune = 0;
        foreach (Chapter chapter in DataManager.chapterParent.chapters)
        {
            acquiredRune += chapter.acquiredRuneCount;
            totalRune += chapter.totalLevelCount;
        }

        // Adds one to the stored sum before comparing. With chapters storing 9 of 10, the check
        // sees 10 == 10 and raises the completion event.
        acquiredRune++;

        if(acquiredRune == totalRune)
        {
            ObscuredPrefs.SetBool("All Rune Collected", true);
            inGameUIFSM.SendEvent("Collect All Rune");
        }
        else
        {
            inGameUIFSM.SendEvent("False");
        }
    }

    public void CheckSeeEnding(PlayMakerFSM inGameUIFSM)
    {
        int acquiredRune = 0;
        int totalRune = 0;
        foreach (Chapter chapter in DataManager.chapterParent.chapters)
        {
            acquiredRune += chapter.acquiredRuneCount;
            totalRune += chapter.totalLevelCount;
        }

        // Unlike CheckAllRunesCollect, no one is added here, so only the stored counts decide.
        if (acquiredRune == totalRune)
        {
            inGameUIFSM.SendEvent("Collect All Rune");
        }
        else
        {
            inGameUIFSM.SendEvent("False");
        }
    }

    public void ShowGetRunePanel(PlayMakerFSM inGameUI)
    {
        Text runeCountText = inGameUI.gameObject.transform.Find("Rune Panel/Count").GetComponent<Text>();
        int acquiredRune = 0;
        int totalRune = 0;
        foreach (Chapter chapter in DataManager.chapterParent.chapters)
        {
            acquiredRune += chapter.acquiredRuneCount;
            totalRune += chapter.totalLevelCount;
        }

        // Same plus-one as CheckAllRunesCollect, and both the shown count and the skill thresholds
        // below use it. A stored 11 displays as 12/total.
        acquiredRune++;

        runeCountText.text = "<color=#43D9F1FF>" + acquiredRune + "</color>/" + totalRune;

        Skill acquiredSkill = null;
        // Takes the first locked, rune-gated skill in skillDic enumeration order whose threshold
        // is met. Because of the break, at most one skill is unlocked per call.
        foreach (Skill skill in DataManager.skillDic.Values)
        {
            if (skill.isLocked && !skill.isCoinUnlock && acquiredRune >= skill.unlockRuneCount)
            {
                acquiredSkill = skill;
                break;
            }
        }

        if (acquiredSkill != null)
        {
            inGameUI.transform.Find("Rune Panel/Get Skill").gameObject.SetActive(true);

            Transform skillIcon = inGameUI.transform.Find("Rune Panel/Get Skill/Skill");
            // Cleared before SetSkillIcon so the icon is drawn without its lock overlays;
            // UnlockSkill below then persists it.
            acquiredSkill.isLocked = false;
            SkillManager.SetSkillIcon(skillIcon, acquiredSkill);

            Color skillColor = SkillManager.getSkillColor(acquiredSkill.type);
            string skillUnlockedText = PrefsLoader.GetStringByLanguage("Skill Unlocked");
            // The localized text holds the word "Dash" as a placeholder, which is replaced by the
            // skill name colored by its type.
            skillUnlockedText = skillUnlockedText.Replace("Dash", "<color=#" + ColorUtility.ToHtmlStringRGBA(skillColor) + ">" + acquiredSkill.name + "</color>");
            inGameUI.transform.Find("Rune Panel/Get Skill/Text").GetComponent<Text>().text = skillUnlockedText;

            inGameUI.transform.Find("Rune Panel/Get Skill/Info Text").GetComponent<Text>().text = PrefsLoader.GetStringByLanguage("Skill Equip Help");

            inGameUI.transform.Find("Rune Panel/Until Skill").gameObject.SetActive(false);
            inGameUI.transform.Find("Rune Panel/Collected All").gameObject.SetActive(false);

            SkillManager.UnlockSkill(acquiredSkill);
        }
        else
        {
            inGameUI.transform.Find("Rune Panel/Get Skill").gameObject.SetActive(false);
            inGameUI.transform.Find("Rune Panel/Collected All").gameObject.SetActive(false);

            Skill untilSkill = null;
            foreach (Skill skill in DataManager.skillDic.Values)
            {
                // With nothing to unlock, the first still-locked rune-gated skill in enumeration
                // order is shown as the next goal.
                if (skill.isLocked && !skill.isCoinUnlock && acquiredRune < skill.unlockRuneCount)
                {
                    untilSkill = skill;
                    break;
                }
            }

            if(untilSkill != null)
            {
                inGameUI.transform.Find("Rune Panel/Until Skill").gameObject.SetActive(true);

                Transform skillIcon = inGameUI.transform.Find("Rune Panel/Until Skill/Skill");
                SkillManager.SetSkillIcon(skillIcon, untilSkill);

                // Runes still needed: a threshold of 15 with 12 acquired puts 3 in place of !n!.
                int untilCount = untilSkill.unlockRuneCount - acquiredRune;

                Color skillColor = SkillManager.getSkillColor(untilSkill.type);
                string countUntilText = PrefsLoader.GetStringByLanguage("Rune Count Until Skill");
                countUntilText = countUntilText.Replace("Dash", "<color=#" + ColorUtility.ToHtmlStringRGBA(skillColor) + ">" + untilSkill.name + "</color>");
                countUntilText = countUntilText.Replace("!n!", untilCount.ToString());
                inGameUI.transform.Find("Rune Panel/Until Skill/Text").GetComponent<Text>().text = countUntilText;

                inGameUI.transform.Find("Rune Panel/Get Skill").gameObject.SetActive(false);
                inGameUI.transform.Find("Rune Panel/Collected All").gameObject.SetActive(false);
            }
            else
            {
                inGameUI.transform.Find("Rune Panel/Until Skill").gameObject.SetActive(false);
                inGameUI.transform.Find("Rune Panel/Collected All").gameObject.SetActive(false);

                // Reached when no locked rune-gated skill is left, so the panel switches to its
                // all-collected state.
                if(acquiredSkill == null && untilSkill == null)
                {
                    inGameUI.transform.Find("Rune Panel/Collected All").gameObject.SetActive(true);
                }
            }
        }
    }
}
