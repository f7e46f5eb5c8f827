/*
 * Keeps the device screen from sleeping once this object starts.
 */
using UnityEngine;

public class ScreenNeverSleep : MonoBehaviour
{
    private void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
}
