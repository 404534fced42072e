// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction) and the UnityEngine.EventSystems pointer types: plain, not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // A copy with its own listener list (Instantiate).
        internal abstract UnityEventBase Copy();
    }

    /// <summary>Listeners called in the order added; a throwing listener is logged and the others still run.</summary>
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke()
        {
            foreach (UnityAction a in calls.ToArray())
                try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
        internal override UnityEventBase Copy()
        {
            var c = (UnityEvent)MemberwiseClone();
            c.calls = new List<UnityAction>(calls);
            return c;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in calls.ToArray())
                try { a(arg0); } catch (Exception e) { Debug.LogException(e); }
        }
        internal override UnityEventBase Copy()
        {
            var c = (UnityEvent<T0>)MemberwiseClone();
            c.calls = new List<UnityAction<T0>>(calls);
            return c;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    public class PointerEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public InputButton button { get; set; }
    }
}
