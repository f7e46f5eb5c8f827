/*
 * A JSON wrapper for the chapter list stored under the Chapter key.
 */
using System.Collections.Generic;

[System.Serializable]
public class ChapterParent
{
    public List<Chapter> chapters;
}
