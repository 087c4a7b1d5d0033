// Stand-ins for the engine's UI package (Button, Text, Image, click events), TextMeshPro's text and
// DOTween's DOMove. They hold what the game sets and read; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        /// <summary>
        /// Calls the listeners in order; an exception is logged, as the engine does, and stops the rest.
        /// </summary>
        public void Invoke()
        {
            try
            {
                listeners.ForEach(l => l());
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text = "";
    }
}

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Moves the transform in a straight line to endValue over duration seconds of game time,
        /// advanced by the frames, whether the object is active or not.
        /// </summary>
        public static void DOMove(this Transform target, Vector3 endValue, float duration)
        {
            World.Tween(target, endValue, duration);
        }
    }
}
