/*
 * A JSON wrapper for the shipped weapon list, each entry later overridden from prefs.
 */
using System.Collections.Generic;

[System.Serializable]
public class WeaponParent
{
    public List<Weapon> weapons;
}
