/*
 * A JSON wrapper whose skills list DataManager reads from the shipped Skill data.
 */
using System.Collections.Generic;

[System.Serializable]
public class SkillParent
{
    public List<Skill> skills;
}
