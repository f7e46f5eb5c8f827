/*
 * Looks a key up in the tab-separated Data/String table and returns the cell in the column whose
 * header matches the saved Language, English by default. The check column > 0 rejects -1, which is
 * a language absent from the header. A missing row or cell gives back the key itself.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PrefsLoader
{
    // Data/String: tab-separated, a header "Key<TAB>English" and a column a language
    public static string GetStringByLanguage(string key)
    {
        string[] rows = Resources.Load<TextAsset>("Data/String").text.Split('\n');
        int column = Array.IndexOf(rows[0].TrimEnd('\r').Split('\t'), ObscuredPrefs.GetString("Language", "English"));

        foreach (string row in rows)
        {
            string[] cells = row.TrimEnd('\r').Split('\t');
            if (cells[0].Equals(key) && column > 0 && column < cells.Length)
            {
                return cells[column];
            }
        }

        return key;
    }
}
