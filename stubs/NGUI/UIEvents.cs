// Stand-in helper for NGUI's event notifications: sends a widget's event message to a receiver
// object, only when it is active and a script on it declares that method (no receiver required).
using System.Reflection;
using UnityEngine;

internal static class UIEvents
{
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static void Send(GameObject target, string message, object value)
    {
        if (target == null || !target.activeInHierarchy) return;
        foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
            for (System.Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                if (t.GetMethod(message, Flags) != null) { target.SendMessage(message, value); return; }
    }

    public static GameObject Receiver(GameObject eventReceiver, GameObject own) { return eventReceiver != null ? eventReceiver : own; }
}
