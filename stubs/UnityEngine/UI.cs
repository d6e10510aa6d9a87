// Stand-in for Unity's uGUI (UnityEngine.UI), UnityEngine.Events and UnityEngine.EventSystems:
// graphics keep their text, colour and faded alpha, buttons invoke their listeners when the host
// clicks them, sliders and input fields hold their values. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        /// <summary>A listener set up in the scene (a target object and a method): copied, with its
        /// target remapped, when the object is instantiated, as Unity copies persistent calls.</summary>
        internal class PersistentCall { public Object target; public string method; public object[] args; }
        internal readonly List<PersistentCall> persistent = new List<PersistentCall>();

        /// <summary>Wires the event to target.method(args) as the scene would (host use).</summary>
        public void AddPersistentListener(Object target, string method, params object[] args)
        {
            persistent.Add(new PersistentCall { target = target, method = method, args = args });
        }

        internal void CopyPersistent(UnityEventBase from, Func<Object, Object> remap)
        {
            foreach (PersistentCall call in from.persistent)
                persistent.Add(new PersistentCall { target = remap(call.target), method = call.method, args = call.args });
        }

        protected void InvokePersistent()
        {
            foreach (PersistentCall call in persistent.ToArray())
            {
                if (!call.target) continue;
                MethodInfo m = null;
                for (Type t = call.target.GetType(); t != null && m == null; t = t.BaseType)
                    foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        if (candidate.Name == call.method && candidate.GetParameters().Length == call.args.Length) { m = candidate; break; }
                if (m == null) throw new MissingMethodException(call.target.GetType().Name, call.method);
                try { m.Invoke(call.target, call.args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in listeners.ToArray())
            {
                try { call(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        float fade_alpha = 1f, fade_from = 1f, fade_to = 1f, fade_time, fade_duration;

        /// <summary>The alpha that CrossFadeAlpha has reached (the canvas renderer's alpha).</summary>
        public float crossFadeAlpha { get { return fade_alpha; } }

        /// <summary>
        /// ignoreTimeScale is ignored in this stub: the fade always advances by the scaled
        /// Time.deltaTime in Update. In Unity, passing true makes the fade run on unscaled time, so
        /// it keeps going while the time scale is zero.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fade_from = fade_alpha; fade_to = alpha; fade_time = 0; fade_duration = duration;
            if (duration <= 0) fade_alpha = alpha;
        }

        void Update()
        {
            if (fade_alpha == fade_to) return;
            fade_time += Time.deltaTime;
            fade_alpha = fade_time >= fade_duration ? fade_to : Mathf.Lerp(fade_from, fade_to, fade_time / fade_duration);
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = string.Empty;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// In this stub all four colours are white. Unity's default block instead tints the
        /// highlighted, pressed and disabled colours grey, and its disabled colour is half
        /// transparent.
        /// </summary>
        public ColorBlock colors = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, disabledColor = Color.white, colorMultiplier = 1f, fadeDuration = 0.1f };
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public float minValue = 0f;
        public float maxValue = 1f;
        float slider_value;
        public float value { get { return slider_value; } set { slider_value = Mathf.Clamp(value, minValue, maxValue); } }
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }
}
