/*
 * Builds in code the object tree that the scripts, the example and the tests look up by name: a
 * Managers object carrying the data and game managers, then the In Game UI and Skill Panel
 * hierarchies. Add makes each missing object along a '/' path and puts components on the last one
 * only, and AddSkillIcon gives every skill icon the same children. Calling Build again makes a
 * second tree, which GameObject.Find prefers because it returns the newest match.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// Unity's part: the scene's objects, named as the scripts look them up, and their components started.
public static class Scene
{
    public static void Build()
    {
        GameObject managers = new GameObject("Managers");
        // DataManager comes first because adding it runs its Awake, which fills the static
        // skillDic that the last loop of this method reads.
        DataManager dataManager = managers.AddComponent<DataManager>();
        dataManager.BladesOfFireSP = new GameObject("Blades of Fire SP");
        dataManager.BladesOfIceSP = new GameObject("Blades of Ice SP");
        managers.AddComponent<SkillManager>();
        managers.AddComponent<RuneManager>();
        managers.AddComponent<SoomlaManager>();
        managers.AddComponent<ScreenNeverSleep>();

        Transform inGameUI = Add(null, "In Game UI", typeof(PlayMakerFSM));
        Add(inGameUI, "Rune Panel/Count", typeof(Text));
        AddSkillIcon(inGameUI, "Rune Panel/Get Skill/Skill");
        Add(inGameUI, "Rune Panel/Get Skill/Text", typeof(Text));
        Add(inGameUI, "Rune Panel/Get Skill/Info Text", typeof(Text));
        AddSkillIcon(inGameUI, "Rune Panel/Until Skill/Skill");
        Add(inGameUI, "Rune Panel/Until Skill/Text", typeof(Text));
        Add(inGameUI, "Rune Panel/Collected All");
        Add(inGameUI, "Loading Panel/Panel/Chapter Txt", typeof(Text));
        // The BG's state machine holds a sprite named Loading BG under Else Sprite, and the
        // preview test expects that sprite on the BG Image afterwards.
        Add(inGameUI, "Loading Panel/Panel/BG", typeof(Image), typeof(PlayMakerFSM)).GetComponent<PlayMakerFSM>()
            .FsmVariables.GetFsmObject("Else Sprite").Value = new Sprite { name = "Loading BG" };

        Transform skillPanel = Add(null, "Skill Panel");
        Transform skillDetail = Add(skillPanel, "Skill Detail", typeof(PlayMakerFSM));
        Add(skillDetail, "Detail", typeof(Image));
        AddSkillIcon(skillDetail, "Detail/Skill");
        Add(skillDetail, "Detail/Detail Text", typeof(Text));
        Add(skillDetail, "Detail/Equip Panel");
        Add(skillDetail, "Detail/Equiped Panel");
        Add(skillDetail, "Detail/Rune Lock Panel/Text", typeof(Text));
        Add(skillDetail, "Detail/Coin Lock Panel/Buy Btn/Text", typeof(Text));

        Transform skillSlotGroup = Add(skillPanel, "Skill Slot Group", typeof(ToggleGroup), typeof(PlayMakerFSM));
        // Slot 1 is "Skill Slot1", and slots 2 and 3 add " (1)" and " (2)" to that name.
        foreach (string skillSlot in new[] { "Skill Slot1", "Skill Slot1 (1)", "Skill Slot1 (2)" })
        {
            Add(AddSkillIcon(skillSlotGroup, skillSlot, typeof(Toggle), typeof(PlayMakerFSM)), "Pin", typeof(Image));
        }

        // One icon per loaded skill, named "Skill " plus its index, with that index written into
        // its FSM's Skill Index.
        foreach (int skillIndex in DataManager.skillDic.Keys)
        {
            AddSkillIcon(skillPanel, "Skill " + skillIndex, typeof(PlayMakerFSM)).GetComponent<PlayMakerFSM>()
                .FsmVariables.GetFsmInt("Skill Index").Value = skillIndex;
        }
    }

    // The objects of the path that aren't there yet, and the components of its last one
    private static Transform Add(Transform parent, string path, params Type[] components)
    {
        foreach (string name in path.Split('/'))
        {
            // Reusing a child already present lets paths share a prefix, as "Detail" and then
            // "Detail/Skill" do; for a root, parent is null and the lookup is skipped.
            Transform child = parent?.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                child.SetParent(parent);
            }
            parent = child;
        }

        // Only the path's last object gets components, and adding the same path twice adds them
        // twice.
        foreach (Type component in components)
        {
            parent.gameObject.AddComponent(component);
        }
        return parent;
    }

    private static Transform AddSkillIcon(Transform parent, string path, params Type[] components)
    {
        Transform skillIcon = Add(parent, path, components);
        Add(skillIcon, "Back", typeof(Image));
        Add(skillIcon, "Skill Icon", typeof(Image));
        Add(skillIcon, "Front");
        Add(skillIcon, "Lock");
        Add(skillIcon, "Rune Panel");
        Add(skillIcon, "Text", typeof(Text));
        return skillIcon;
    }
}
