// Not part of the engine: the few members that the host program and the tests need to do the
// engine's part (run frames, register and load levels, make prefabs, press keys and GUI buttons).
using System;

namespace UnityEngine
{
    public static class Host
    {
        public static string DataPath { get { return Application.dataPath; } set { Application.dataPath = value; } }
        public static string PrefsFile { get { return PlayerPrefs.path; } set { PlayerPrefs.Reload(value); } }
        public static bool QuitRequested { get { return Application.quitRequested; } }

        // Makes the objects that `make` creates as a scene's objects are made: Awake waits until it returns.
        public static void Build(Action make) { Runtime.Build(make); }
        // A prefab: an object outside the scene, found by no search, updated never, copied by Instantiate.
        public static GameObject Prefab(string name, params Type[] components)
        {
            GameObject go = null;
            Runtime.Build(() => { go = new GameObject(name) { asset = true }; foreach (Type t in components) go.AddComponent(t); });
            return Runtime.prefabs[name] = go;
        }
        public static void RegisterLevel(string name, Action build)
        {
            Runtime.levels[name] = build;
            if (!Runtime.levelOrder.Contains(name)) Runtime.levelOrder.Add(name);
        }
        // Loads a level now, as the end of a frame would.
        public static void LoadLevel(string name)
        {
            Application.LoadLevel(name);
            Step(0f);
        }
        public static void Step() { Step(Time.fixedDeltaTime); }
        public static void Step(float deltaTime) { Runtime.Frame(deltaTime); }
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            for (float t = 0f; t < seconds - 1e-4f && !QuitRequested; t += deltaTime) Step(deltaTime);
        }

        public static void PressKey(string key)
        {
            if (Input.held.Add(key)) Input.down.Add(key);
        }
        public static void ReleaseKey(string key)
        {
            if (Input.held.Remove(key)) Input.up.Add(key);
        }
        public static void SetAxis(string axis, float value) { Input.axes[axis] = value; }
        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
        // The next GUI.Button or GUILayout.Button drawn with this label returns true.
        public static void PressButton(string label) { GUI.pressed.Add(label); }
        // What a mouse click gives the object under the pointer: OnMouseDown, NGUI's OnPress (which
        // selects it) and OnClick.
        public static void Click(GameObject go)
        {
            UICamera.selectedObject = go;
            Runtime.SendMessage(go, "OnMouseDown", null, false);
            Runtime.SendMessage(go, "OnPress", true, false);
            Runtime.SendMessage(go, "OnPress", false, false);
            Runtime.SendMessage(go, "OnClick", null, false);
        }

        // Back to an empty engine: no objects, time 0, not connected.
        public static void Reset()
        {
            Runtime.Reset();
            Network.Reset();
            Physics.Reset();
            Time.time = Time.fixedTime = Time.deltaTime = 0f;
            Input.held.Clear(); Input.EndFrame(); Input.axes.Clear();
            GUI.pressed.Clear();
            Screen.lockCursor = false;
            Application.quitRequested = false;
            Application.loadedLevelName = "";
            Application.loadedLevel = -1;
        }
    }
}
