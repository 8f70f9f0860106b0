// Stand-in for the Unity engine: GameObject (every one carries a RectTransform).
using System;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true, prefab, keep;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            var t = new RectTransform { owner = this };
            components.Add(t);
            Transform.roots.Add(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null ? !prefab : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            // No OnEnable or OnDisable is sent, unlike Unity.
            if (value) Host.Wake(this); else Coroutine.StopInactive();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = Add(type);
            Host.Awake(c);
            return c;
        }
        internal Component Add(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            return c;
        }

        public static GameObject Find(string name) => Host.Scene().FirstOrDefault(g => g.name == name);

        /// <summary>
        /// A message with no receiver is silently dropped, where Unity by default logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToArray()) Host.Send(c, methodName, value);
        }
    }
}
