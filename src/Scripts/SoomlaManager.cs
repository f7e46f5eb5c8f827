/*
 * Calls AN_SoomlaGrow.Init once when this component's object starts.
 */
using UnityEngine;

public class SoomlaManager : MonoBehaviour
{
    private void Start()
    {
        AN_SoomlaGrow.Init();
    }
}
