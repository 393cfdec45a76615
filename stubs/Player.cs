// Stand-in for the Unity engine, written for this project so that the game's scripts build and run
// without Unity. It is not Unity's code. This file is the Unity player's part that the host drives:
// scenes, one frame of the player loop, the scene's objects, input for the next frame, shown texts.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace StandIn
{
    public static class Player
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<UnityEngine.Object> pendingDestroy = new List<UnityEngine.Object>();
        static readonly Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();

        // The scene's objects (roots and children), in the order they were made.
        public static IReadOnlyList<GameObject> Objects { get { return objects; } }

        // The components an object carries (GetComponent would add a missing one).
        public static IReadOnlyList<Component> Components(GameObject g) { return g.components; }

        // Called for every component added (AddComponent, GetComponent's placeholder rule, Instantiate)
        // after its placeholders are made and before its Awake: the host fills what the real prefab holds.
        public static Action<Component> ComponentAdded;

        // Set by Application.Quit: the host stops after this frame.
        public static bool QuitRequested { get; internal set; }

        public static int FrameCount { get; private set; }

        public static void SetScene(int index, Action build) { sceneBuilders[index] = build; }

        // Destroys the current scene's objects and builds scene `index` with the host's builder.
        public static void LoadScene(int index)
        {
            foreach (GameObject g in objects.ToArray()) g.DestroyNow();
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            if (!sceneBuilders.TryGetValue(index, out Action build))
                throw new ArgumentException("Scene " + index + " is not registered.");
            build();
        }

        // One frame: Start (first time) and Update of every enabled MonoBehaviour on an active object,
        // then the coroutines, then those waiting for the end of the frame, then destroyed objects
        // leave the scene and the time advances.
        public static void RunFrame()
        {
            Input.BeginFrame();
            UnityEngine.SceneManagement.SceneManager.Tick();

            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject g in objects.ToArray())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb) behaviours.Add(mb);

            foreach (MonoBehaviour mb in behaviours)
                if (!mb.started && Runs(mb)) { mb.started = true; mb.CallMessage("Start"); }
            foreach (MonoBehaviour mb in behaviours)
                if (mb.started && Runs(mb)) mb.CallMessage("Update");

            foreach (Coroutine co in coroutines.ToArray())
                if (!co.finished && !co.WaitsForEndOfFrame && co.Ready) co.Step();
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.finished && co.WaitsForEndOfFrame) co.Step();
            coroutines.RemoveAll(co => co.finished);

            foreach (UnityEngine.Object o in pendingDestroy.ToArray()) o.DestroyNow();
            pendingDestroy.Clear();

            Input.EndFrame();
            Time.Advance();
            FrameCount++;
        }

        static bool Runs(MonoBehaviour mb) { return !mb.isDestroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        // Input for the next frame.
        public static void MoveMouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0f); }
        public static void PressMouse(int button) { Input.Queue(button, true); }
        public static void ReleaseMouse(int button) { Input.Queue(button, false); }
        public static void ReleaseKey(KeyCode key) { Input.QueueKeyUp(key); }

        // Every shown Text (its object active, scale x > 0 on it and its parents, text not empty) as
        // "name: text" (newlines written as \n), between "== texts" and "--".
        public static void PrintTexts(TextWriter output)
        {
            output.WriteLine("== texts");
            foreach (GameObject g in objects)
            {
                if (!g.activeInHierarchy || !Shown(g.transform)) continue;
                foreach (Component c in g.components)
                    if (c is Text t && t.enabled && !string.IsNullOrEmpty(t.text))
                        output.WriteLine(g.name + ": " + Escape(t.text));
            }
            output.WriteLine("--");
        }

        static bool Shown(Transform t)
        {
            for (; t != null; t = t.parent) if (!(t.localScale.x > 0f)) return false;
            return true;
        }

        internal static string Escape(string s) { return s.Replace("\r", "").Replace("\n", "\\n"); }
    }
}
