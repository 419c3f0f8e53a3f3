// Small helpers the level builders use to make objects in code, as a scene file would hold them.
using System;
using UnityEngine;

namespace GameHost
{
    public static class Scene
    {
        // An object, under a parent if one is given, with these components.
        public static GameObject Obj(string name, Transform parent = null, params Type[] components)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Obj(name, parent).AddComponent<T>();
        }

        // The object at a slash-separated path below root, made with each missing step on the way.
        public static Transform Path(Transform root, string path)
        {
            Transform current = root;
            foreach (string part in path.Split('/'))
                current = current.Find(part) ?? Obj(part, current).transform;
            return current;
        }

        public static T At<T>(Transform root, string path) where T : Component
        {
            Transform t = Path(root, path);
            return t.GetComponent<T>() ?? t.gameObject.AddComponent<T>();
        }

        public static UILabel Label(Transform parent, string name, string text = "")
        {
            UILabel label = At<UILabel>(parent, name);
            label.text = text;
            return label;
        }

        // A prefab: outside the scene, copied by Instantiate and Network.Instantiate.
        public static GameObject Prefab(string name, params Type[] components)
        {
            return Host.Prefab(name, components);
        }

        public static T Prefab<T>(string name) where T : Component
        {
            return Host.Prefab(name, typeof(T)).GetComponent<T>();
        }

        public static AudioClip Clip(string name, float length = 2f)
        {
            return new AudioClip { name = name, length = length };
        }
    }
}
