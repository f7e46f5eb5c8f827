// Stand-in for PlayMaker's state machines, which are not on this machine: the variables the scripts read and
// write, and the events they send, logged and kept. No state machine runs; the example and the tests do its part.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    public FsmVariables FsmVariables { get; } = new FsmVariables();
    public string lastEvent;

    public void SendEvent(string eventName)
    {
        lastEvent = eventName;
        Debug.Log(gameObject.name + ": " + eventName);
    }
}

namespace HutongGames.PlayMaker
{
    public class FsmVariables
    {
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>();

        public FsmInt GetFsmInt(string name)
        {
            return Get<FsmInt>(name);
        }

        public FsmObject GetFsmObject(string name)
        {
            return Get<FsmObject>(name);
        }

        // One variable a name, made on first use.
        private T Get<T>(string name) where T : new()
        {
            if (!variables.TryGetValue(name, out object variable))
                variables[name] = variable = new T();
            return (T)variable;
        }
    }

    public class FsmInt
    {
        public int Value;
    }

    public class FsmObject
    {
        public Object Value;
    }
}
