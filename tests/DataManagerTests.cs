using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

// The scripts keep the game in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DataManagerTests
{
    [Fact]
    public void LoadsTheShippedDataAndWhatWasSaved()
    {
        ObscuredPrefs.DeleteAll();
        new GameObject("Managers").AddComponent<DataManager>();
        Assert.Equal(6, DataManager.chapterParent.chapters[0].totalLevelCount + DataManager.chapterParent.chapters[1].totalLevelCount);
        Assert.False(DataManager.skillDic[0].isLocked);
        Assert.True(DataManager.skillDic[1].isLocked);
        Assert.Equal(-1, DataManager.weaponList[1].skillIndex3);

        DataManager.skillDic[1].isLocked = false;
        DataManager.SaveSkill(DataManager.skillDic[1]);
        DataManager.currentStatus.currentCoin = 120;
        DataManager.SaveStatus();
        DataManager.weaponList[0].skillIndex2 = 1;
        DataManager.SaveWeapon(DataManager.weaponList[0]);

        new GameObject("Managers").AddComponent<DataManager>();
        Assert.False(DataManager.skillDic[1].isLocked);
        Assert.Equal(120, DataManager.currentStatus.currentCoin);
        Assert.Equal(1, DataManager.weaponList[0].skillIndex2);
        Assert.Equal(1, DataManager.GetWeaponListFromPref()[0].skillIndex2);
    }
}
