// Stand-in only (not a Unity API): finishes the engine's asynchronous work (web requests, Resources and AssetBundle loads) on a later frame, polled once per frame by EngineLoop.Step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PendingOperations
    {
        private sealed class Entry
        {
            public int startFrame;
            public Func<bool> poll;
        }

        private static readonly List<Entry> s_Pending = new List<Entry>();

        /// <summary>Polls poll once per frame, from the frame after this one, until it returns true.</summary>
        internal static void Add(Func<bool> poll)
        {
            Entry entry = new Entry();
            entry.startFrame = Time.frameCount;
            entry.poll = poll;
            s_Pending.Add(entry);
        }

        /// <summary>Called each frame, before the coroutines that wait for operations resume.</summary>
        internal static void Poll()
        {
            Entry[] pending = s_Pending.ToArray();
            foreach (Entry entry in pending)
            {
                if (entry.startFrame >= Time.frameCount)
                {
                    continue;
                }
                bool done;
                try
                {
                    done = entry.poll();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (done)
                {
                    s_Pending.Remove(entry);
                }
            }
        }
    }
}
