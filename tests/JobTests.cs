/*
 * xUnit tests that call SkillManager and RuneManager directly, as the example does through
 * standard input, and check the results on the built scene, the static DataManager data and the
 * saved prefs. Each test gets a fresh instance, so the constructor runs before every test. The
 * helpers set FSM integers by name and read a child's Text, active flag or Transform under a named
 * root. Many expected values come from the shipped data files, such as 6 levels in all and skill 3
 * costing 300 coins.
 */
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scripts keep the game in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from fresh prefs and a fresh scene, and plays PlayMaker's part as the example does.
public class JobTests
{
    /// <summary>
    /// A value of 160/255 per channel rounds back to 160, hex A0, so grey is "A0A0A0FF".
    /// </summary>
    private static readonly string grey = ColorUtility.ToHtmlStringRGBA(FsmJSUtility.ConvertColor(160f, 160f, 160f, 255f));
    private readonly SkillManager skillManager;
    private readonly RuneManager runeManager;

    public JobTests()
    {
        // Prefs are cleared before building, so DataManager's Awake loads only the shipped data;
        // the new scene's Managers is the one found, because Find returns the newest object.
        ObscuredPrefs.DeleteAll();
        Scene.Build();
        skillManager = GameObject.Find("Managers").GetComponent<SkillManager>();
        runeManager = GameObject.Find("Managers").GetComponent<RuneManager>();
    }

    private static PlayMakerFSM Fsm(string name, params (string name, int value)[] variables)
    {
        // Find takes the newest object of that name, and each value goes into an FSM int that is
        // made on first use.
        PlayMakerFSM fsm = GameObject.Find(name).GetComponent<PlayMakerFSM>();
        foreach ((string variable, int value) in variables)
            fsm.FsmVariables.GetFsmInt(variable).Value = value;
        return fsm;
    }

    private static Transform Find(string name, string path)
    {
        return GameObject.Find(name).transform.Find(path);
    }

    private static string Text(string name, string path)
    {
        return Find(name, path).GetComponent<Text>().text;
    }

    private static bool Shown(string name, string path)
    {
        return Find(name, path).gameObject.activeSelf;
    }

    private static string Log(Action action)
    {
        // Debug.Log writes through Console, so redirecting Console catches every log line the
        // action produces.
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        action();
        return log.ToString();
    }

    private static void CollectRunes(int inFirstChapter, int inSecondChapter)
    {
        // Sets the stored rune counts of the first two chapters; the chapter list must have at
        // least two entries.
        DataManager.chapterParent.chapters[0].acquiredRuneCount = inFirstChapter;
        DataManager.chapterParent.chapters[1].acquiredRuneCount = inSecondChapter;
    }

    [Fact]
    public void ScreenStaysAwake()
    {
        // The timeout is zeroed first because it is static, and an earlier build may already have
        // set it to -1.
        Screen.sleepTimeout = 0;
        Scene.Build();
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
    }

    [Fact]
    public void AnalyticsStart()
    {
        // Passes only if building the scene reaches AN_SoomlaGrow.Init, whose stub prints this
        // line.
        Assert.Contains("Soomla Grow analytics started", Log(Scene.Build));
    }

    [Fact]
    public void GameDataLoadsShippedThenSaved()
    {
        // The shipped values are 6 levels over all chapters, skill 0 unlocked, skill 1 locked, and
        // weapon 1 with no third slot (-1).
        Assert.Equal(6, DataManager.chapterParent.chapters.Sum(chapter => chapter.totalLevelCount));
        Assert.False(DataManager.skillDic[0].isLocked);
        Assert.True(DataManager.skillDic[1].isLocked);
        Assert.Equal(-1, DataManager.weaponList[1].skillIndex3);

        DataManager.skillDic[1].isLocked = false;
        DataManager.SaveSkill(DataManager.skillDic[1]);
        DataManager.currentStatus.currentCoin = 120;
        DataManager.SaveStatus();
        DataManager.weaponList[0].skillIndex2 = 1;
        DataManager.SaveWeapon(DataManager.weaponList[0]);
        // Rebuilding reruns DataManager's Awake, which replaces the static data from prefs, so the
        // asserts below see what was saved rather than the edited objects.
        Scene.Build();

        Assert.False(DataManager.skillDic[1].isLocked);
        Assert.Equal(120, DataManager.currentStatus.currentCoin);
        Assert.Equal(1, DataManager.weaponList[0].skillIndex2);
    }

    [Fact]
    public void AllRunesCheckCountsTheNewRune()
    {
        // Here 3 + 2 = 5 runes are stored against 6 levels. This test and the next two expect
        // CheckAllRunesCollect to count the rune just taken (5 + 1 = 6) and CheckSeeEnding not to
        // count it, so the ending check needs 6 stored runes.
        CollectRunes(3, 2);
        runeManager.CheckAllRunesCollect(Fsm("In Game UI"));
        Assert.Equal("Collect All Rune", Fsm("In Game UI").lastEvent);
        Assert.True(ObscuredPrefs.GetBool("All Rune Collected"));
    }

    [Fact]
    public void EndingCheckOnAllRunes()
    {
        CollectRunes(3, 3);
        runeManager.CheckSeeEnding(Fsm("In Game UI"));
        Assert.Equal("Collect All Rune", Fsm("In Game UI").lastEvent);
    }

    [Fact]
    public void RuneChecksShortOfTheLastRune()
    {
        CollectRunes(3, 1);
        runeManager.CheckAllRunesCollect(Fsm("In Game UI"));
        // 4 + 1 = 5 is one short of 6.
        Assert.Equal("False", Fsm("In Game UI").lastEvent);
        Assert.False(ObscuredPrefs.GetBool("All Rune Collected"));

        CollectRunes(3, 2);
        // 5 stored runes fall short for the ending check, although they were enough for the
        // collect check above.
        runeManager.CheckSeeEnding(Fsm("In Game UI"));
        Assert.Equal("False", Fsm("In Game UI").lastEvent);
    }

    [Fact]
    public void RunePanelUnlocksTheSkillTheNewRuneReaches()
    {
        // 1 stored rune plus the new one gives the 2 of "2/6", which is what skill 1 (Blades of
        // Fire) needs, as its Rune Lock text "x 2" shows in another test.
        CollectRunes(1, 0);
        runeManager.ShowGetRunePanel(Fsm("In Game UI"));

        Assert.Equal("<color=#43D9F1FF>2</color>/6", Text("In Game UI", "Rune Panel/Count"));
        Assert.True(Shown("In Game UI", "Rune Panel/Get Skill"));
        Assert.False(Shown("In Game UI", "Rune Panel/Until Skill"));
        Assert.Equal("You got the skill <color=#FF4D4DFF>Blades of Fire</color>!", Text("In Game UI", "Rune Panel/Get Skill/Text"));
        Assert.Equal("Blades of Fire", Text("In Game UI", "Rune Panel/Get Skill/Skill/Text"));
        // A default of true makes a missing key read as locked, so only an actual save passes.
        Assert.False(ObscuredPrefs.GetBool("Skill Locked 1", true));
    }

    [Fact]
    public void RunePanelShowsRunesUntilNextSkillOrAllCollected()
    {
        // With no runes stored, 0 + 1 = 1, which is one short of the 2 that skill 1 needs.
        runeManager.ShowGetRunePanel(Fsm("In Game UI"));
        Assert.True(Shown("In Game UI", "Rune Panel/Until Skill"));
        Assert.False(Shown("In Game UI", "Rune Panel/Get Skill"));
        Assert.Equal("1 more runes until <color=#FF4D4DFF>Blades of Fire</color>", Text("In Game UI", "Rune Panel/Until Skill/Text"));
        Assert.True(DataManager.skillDic[1].isLocked);

        CollectRunes(3, 2);
        // With 5 + 1 = 6 runes and skills 1 and 2 already unlocked, the panel is expected to show
        // Collected All.
        DataManager.skillDic[1].isLocked = DataManager.skillDic[2].isLocked = false;
        runeManager.ShowGetRunePanel(Fsm("In Game UI"));
        Assert.True(Shown("In Game UI", "Rune Panel/Collected All"));
        Assert.False(Shown("In Game UI", "Rune Panel/Until Skill"));
    }

    [Fact]
    public void UnlockByRunesUnlocksEachRuneSkillReached()
    {
        // 4 stored runes reach skills 1 and 2, while skill 3 is a coin skill and stays locked.
        CollectRunes(3, 1);
        SkillManager.UnlockSkillByRune();

        Assert.False(ObscuredPrefs.GetBool("Skill Locked 1", true));
        Assert.False(ObscuredPrefs.GetBool("Skill Locked 2", true));
        Assert.True(DataManager.skillDic[3].isLocked);
        Assert.Equal(4, ObscuredPrefs.GetInt("Collect Skill Count"));
        Assert.True(ObscuredPrefs.GetBool("existNewSkill"));
    }

    [Fact]
    public void BuySkillPaysUnlocksAndSaves()
    {
        DataManager.currentStatus.currentCoin = 500;
        skillManager.BuySkill(Fsm("Skill Detail", ("Skill Index", 3)));

        // 500 − 300 leaves 200, read from the saved Status JSON so that the save itself is
        // checked.
        Assert.Equal(200, JsonUtility.FromJson<Status>(ObscuredPrefs.GetString("Status")).currentCoin);
        Assert.False(ObscuredPrefs.GetBool("Skill Locked 3", true));
        Assert.True(Shown("Skill Detail", "Detail/Equip Panel"));
        Assert.Equal("Reset", Fsm("Skill Detail").lastEvent);
    }

    [Fact]
    public void BuySkillShortOfCoinsOrUnknown()
    {
        // 299 is one coin under the 300 price, so nothing may change.
        DataManager.currentStatus.currentCoin = 299;
        skillManager.BuySkill(Fsm("Skill Detail", ("Skill Index", 3)));
        Assert.Equal("Not Enough Coin", Fsm("Skill Detail").lastEvent);
        Assert.Equal(299, DataManager.currentStatus.currentCoin);
        Assert.True(DataManager.skillDic[3].isLocked);

        // Index 9 is not a skill, so a log line is expected instead of an exception.
        Assert.Contains("Selected Skill Null - 9", Log(() => skillManager.BuySkill(Fsm("Skill Detail", ("Skill Index", 9)))));
    }

    [Fact]
    public void PreviewLoadsTheSkillOnWeaponZero()
    {
        skillManager.ShowPreview(Fsm("Skill Detail", ("Skill Index", 2)));

        // Skill 2 alone goes into weapon 0's first slot, and the other two slots are set to -1.
        Assert.Equal(new[] { 2, -1, -1 }, new[] { DataManager.weaponList[0].skillIndex1, DataManager.weaponList[0].skillIndex2, DataManager.weaponList[0].skillIndex3 });
        // Only the Ice prefab is cloned, and the stub's Instantiate names the clone after it with
        // "(Clone)".
        Assert.NotNull(GameObject.Find("Blades of Ice SP(Clone)"));
        Assert.Null(GameObject.Find("Blades of Fire SP(Clone)"));
        Assert.Equal("Skill Preview", Text("In Game UI", "Loading Panel/Panel/Chapter Txt"));
        Assert.Equal("Loading BG", Find("In Game UI", "Loading Panel/Panel/BG").GetComponent<Image>().sprite.name);
        Assert.Equal("Load Complete", Fsm("In Game UI").lastEvent);
    }

    [Fact]
    public void EquipSkillIntoSelectedSlot()
    {
        DataManager.skillDic[1].isLocked = false;
        // Slot indexes count from 1, so slot 2 is weapon 0's skillIndex2 and the object "Skill
        // Slot1 (1)".
        skillManager.EquipSkillToSlot(Fsm("Skill Detail", ("Skill Index", 1), ("Selected Slot Index", 2)));

        // The weapon is read back through prefs, so it must have been saved.
        Assert.Equal(1, DataManager.GetWeaponListFromPref()[0].skillIndex2);
        Assert.Equal("Blades of Fire", Text("Skill Slot Group", "Skill Slot1 (1)/Text"));
        Assert.True(Shown("Skill Detail", "Detail/Equiped Panel"));
    }

    [Fact]
    public void EquipSkillEmptiesTheSlotThatHeldIt()
    {
        // Dash, skill 0, ships in slot 1 of weapon 0, so moving it to slot 3 must leave -2 (Empty)
        // behind.
        skillManager.EquipSkillToSlot(Fsm("Skill Detail", ("Skill Index", 0), ("Selected Slot Index", 3)));

        Weapon weapon = DataManager.weaponList[0];
        Assert.Equal(new[] { -2, -2, 0 }, new[] { weapon.skillIndex1, weapon.skillIndex2, weapon.skillIndex3 });
        Assert.Equal("Empty", Text("Skill Slot Group", "Skill Slot1/Text"));
    }

    [Fact]
    public void WeaponSkillSlotsShowTheEquippedWeapon()
    {
        // Shipped weapon 0 has Dash in slot 1 and Empty in slot 3. The first slot's toggle is
        // expected on, and its skill is expected in Selected Slot Skill Index.
        skillManager.SetWeaponSkillSlot(Fsm("Skill Detail"));

        Assert.Equal("Dash", Text("Skill Slot Group", "Skill Slot1/Text"));
        Assert.Equal("Empty", Text("Skill Slot Group", "Skill Slot1 (2)/Text"));
        Assert.True(Find("Skill Slot Group", "Skill Slot1").GetComponent<Toggle>().isOn);
        Assert.False(Find("Skill Slot Group", "Skill Slot1 (1)").GetComponent<Toggle>().isOn);
        Assert.Equal(-2, Fsm("Skill Slot1 (1)").FsmVariables.GetFsmInt("Skill Index").Value);
        Assert.Equal(0, Fsm("Skill Detail").FsmVariables.GetFsmInt("Selected Slot Skill Index").Value);
        Assert.Equal("Reset", Fsm("Skill Slot Group").lastEvent);
    }

    [Fact]
    public void WeaponSlotOfMinusOneIsHidden()
    {
        // Weapon 1 has -1 in its third slot, so that slot's object must be hidden.
        DataManager.currentStatus.selectedWeaponIndex = 1;
        skillManager.SetWeaponSkillSlot(Fsm("Skill Detail"));

        Assert.True(Shown("Skill Slot Group", "Skill Slot1 (1)"));
        Assert.False(Shown("Skill Slot Group", "Skill Slot1 (2)"));
    }

    [Fact]
    public void SkillDetailShowsTheSkill()
    {
        // A Selected Slot Skill Index equal to the shown skill marks that skill as equipped.
        skillManager.ShowSkillDetail(Fsm("Skill Detail", ("Skill Index", 0), ("Selected Slot Skill Index", 0)));

        Assert.Equal("Dash", Text("Skill Detail", "Detail/Skill/Text"));
        Assert.Equal("Dash forward past enemies.", Text("Skill Detail", "Detail/Detail Text"));
        Assert.Equal("43DCFFFF", ColorUtility.ToHtmlStringRGBA(Find("Skill Detail", "Detail").GetComponent<Image>().color));
        Assert.True(Shown("Skill Detail", "Detail/Equiped Panel"));
        Assert.False(Shown("Skill Detail", "Detail/Equip Panel"));
    }

    [Fact]
    public void SkillDetailShowsOnePanel()
    {
        string[] panels = { "Equip Panel", "Equiped Panel", "Rune Lock Panel", "Coin Lock Panel" };
        Func<int, string> shownPanel = skillIndex =>
        {
            // -2 matches no real skill, so the unlocked skill 0 shows Equip Panel rather than
            // Equiped Panel.
            skillManager.ShowSkillDetail(Fsm("Skill Detail", ("Skill Index", skillIndex), ("Selected Slot Skill Index", -2)));
            return string.Join(",", panels.Where(panel => Shown("Skill Detail", "Detail/" + panel)));
        };

        Assert.Equal("Equip Panel", shownPanel(0));
        Assert.Equal("Rune Lock Panel", shownPanel(1));
        Assert.Equal("x 2 Unlock", Text("Skill Detail", "Detail/Rune Lock Panel/Text"));
        Assert.Equal("Coin Lock Panel", shownPanel(3));
        Assert.Equal("300", Text("Skill Detail", "Detail/Coin Lock Panel/Buy Btn/Text"));
    }

    [Fact]
    public void SkillListIconShowsTheSkill()
    {
        // The unlocked skill 0 keeps white text, and its sprite name matches a png file, which the
        // stub's LoadAll turns into sprite names.
        skillManager.GetSkillInfo(Fsm("Skill 0"));

        Assert.Equal("Dash", Text("Skill 0", "Text"));
        Assert.Equal("FFFFFFFF", ColorUtility.ToHtmlStringRGBA(Find("Skill 0", "Text").GetComponent<Text>().color));
        Assert.Equal("43DCFFFF", ColorUtility.ToHtmlStringRGBA(Find("Skill 0", "Back").GetComponent<Image>().color));
        Assert.Equal("skill_dash", Find("Skill 0", "Skill Icon").GetComponent<Image>().sprite.name);
        Assert.False(Shown("Skill 0", "Lock"));
    }

    [Fact]
    public void SkillListIconLockedOrUnknown()
    {
        skillManager.GetSkillInfo(Fsm("Skill 1"));
        // Skill 1, locked behind runes, gets grey text and its Rune Panel, not the Lock.
        Assert.Equal(grey, ColorUtility.ToHtmlStringRGBA(Find("Skill 1", "Text").GetComponent<Text>().color));
        Assert.True(Shown("Skill 1", "Rune Panel"));
        Assert.False(Shown("Skill 1", "Lock"));

        skillManager.GetSkillInfo(Fsm("Skill 3"));
        Assert.True(Shown("Skill 3", "Lock"));

        // Overwriting Skill 0's index with 9, which is no skill, is expected to hide the whole
        // icon.
        skillManager.GetSkillInfo(Fsm("Skill 0", ("Skill Index", 9)));
        Assert.False(GameObject.Find("Skill 0").activeSelf);
    }

    [Fact]
    public void TextsByLanguage()
    {
        // English is the default column when no Language is saved.
        Assert.Equal("Blades of fire circle around you.", PrefsLoader.GetStringByLanguage("Blades of Fire"));

        ObscuredPrefs.SetString("Language", "Korean");
        Assert.Equal("불의 칼날이 주위를 돕니다.", PrefsLoader.GetStringByLanguage("Blades of Fire"));
        // A key without a row comes back unchanged.
        Assert.Equal("No Such Key", PrefsLoader.GetStringByLanguage("No Such Key"));
    }
}
