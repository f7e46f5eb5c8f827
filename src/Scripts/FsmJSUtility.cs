/*
 * Scales 0–255 channel values to Unity's 0–1 Color range, so 255 gives 1.
 */
using UnityEngine;

public class FsmJSUtility
{
    // A Color from 0-255 components
    public static Color ConvertColor(float r, float g, float b, float a)
    {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }
}
