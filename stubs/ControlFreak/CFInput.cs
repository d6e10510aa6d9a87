// Stand-in for the Control Freak touch controls (CFInput, TouchController, TouchStick). A
// TouchController sets CFInput.ctrl while it is enabled; its sticks are TouchStick children found by
// their object's name, and a stick's axes are what the host's touch set (Host.SetStick).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class CFInput
{
    public static TouchController ctrl;

    /// <summary>Without a touch screen the axes are the keyboard's.</summary>
    public static float GetAxis(string axis) { return Input.GetAxis(axis); }
}

public class TouchController : MonoBehaviour
{
    void OnEnable() { CFInput.ctrl = this; }
    void OnDisable() { if (CFInput.ctrl == this) CFInput.ctrl = null; }
    void OnDestroy() { if (CFInput.ctrl == this) CFInput.ctrl = null; }

    public TouchStick GetStick(string name)
    {
        return GetComponentsInChildren<TouchStick>(true).FirstOrDefault(s => s.name == name);
    }
}

public class TouchStick : MonoBehaviour
{
    static readonly Dictionary<(string, string), float> axes = new Dictionary<(string, string), float>();

    internal static void Set(string stick, string axis, float value) { axes[(stick, axis)] = value; }
    internal static void Reset() { axes.Clear(); }

    public float GetAxis(string axis) { return axes.TryGetValue((name, axis), out float v) ? v : 0f; }
}
