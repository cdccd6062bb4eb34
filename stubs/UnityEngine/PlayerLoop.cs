// Stand-in for Unity's player loop and Time: the host calls PlayerLoop.RunFrame once per frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class PlayerLoop
    {
        struct PendingDestroy { public Object target; public float due; }

        static readonly List<PendingDestroy> pending = new List<PendingDestroy>();

        internal static void ScheduleDestroy(Object o, float due)
        {
            pending.Add(new PendingDestroy { target = o, due = due });
        }

        // One frame: Time advances; Start for each enabled MonoBehaviour of an active object that has
        // not started yet (components added during this frame wait for the next one); Update, then
        // LateUpdate on each started, enabled MonoBehaviour of each active object; then the delayed
        // Destroys that are due; then the frame's touches and key events are cleared.
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.unscaledDeltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;

            List<MonoBehaviour> all = Behaviours();
            foreach (MonoBehaviour mb in all)
            {
                if (mb.started || !Runnable(mb)) continue;
                mb.started = true;
                mb.Call(MonoBehaviour.Msg.Start);
            }
            foreach (MonoBehaviour mb in all)
                if (mb.started && Runnable(mb)) mb.Call(MonoBehaviour.Msg.Update);
            foreach (MonoBehaviour mb in all)
                if (mb.started && Runnable(mb)) mb.Call(MonoBehaviour.Msg.LateUpdate);

            for (int i = 0; i < pending.Count; i++)
            {
                if (pending[i].due > Time.time) continue;
                Object o = pending[i].target;
                pending.RemoveAt(i--);
                Object.Destroy(o);
            }
            Input.EndFrame();
        }

        // Destroys every GameObject and clears the scene, Time, pending Destroys, the Resources cache
        // the Input feed and NGUI's UICamera statics.
        public static void Reset()
        {
            foreach (GameObject g in GameObject.scene.ToArray())
                if (g.transform.parent == null) Object.Destroy(g);
            GameObject.scene.Clear();
            pending.Clear();
            Resources.ClearCache();
            Time.deltaTime = 0f;
            Time.unscaledDeltaTime = 0f;
            Time.time = 0f;
            Time.frameCount = 0;
            Input.ResetAll();
            global::UICamera.currentCamera = null;
            global::UICamera.hoveredObject = null;
        }

        static bool Runnable(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.go != null && !mb.go.destroyed && mb.go.activeInHierarchy;
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in GameObject.scene)
                foreach (Component c in g.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) list.Add(mb);
                }
            return list;
        }
    }
}
