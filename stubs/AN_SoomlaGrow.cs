// Stand-in for the Soomla Grow analytics service, which is not rebuilt: Init only says that it started.
public static class AN_SoomlaGrow
{
    public static void Init()
    {
        UnityEngine.Debug.Log("Soomla Grow analytics started");
    }
}
