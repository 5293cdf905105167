// Stand-in for the XNA Framework 3.1: the shared state of the text host that Game.Run drives
// (frame counter, pad one, queued Guide callbacks, the strings drawn this frame) and its printing.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    internal static class Host
    {
        internal static int Frame;
        internal static Buttons Held;
        internal static bool Unplugged;
        internal static float[,] Vibration = new float[4, 2];
        internal static List<Action> GuideCallbacks = new List<Action>();
        internal static List<string> Drawn = new List<string>();
        internal static string LastDrawLine;

        internal static void Reset()
        {
            Frame = 0; Held = 0; Unplugged = false; Vibration = new float[4, 2];
            GuideCallbacks.Clear(); Drawn.Clear(); LastDrawLine = null;
        }

        internal static void Print(string text) { Console.Out.WriteLine("frame " + Frame + ": " + text); }

        internal static void RecordString(string text)
        {
            if (!string.IsNullOrWhiteSpace(text) && (Drawn.Count == 0 || Drawn[Drawn.Count - 1] != text)) Drawn.Add(text);
        }

        // Runs the callbacks queued before this frame; those queued meanwhile wait for the next one.
        internal static void RunGuideCallbacks()
        {
            Action[] callbacks = GuideCallbacks.ToArray();
            GuideCallbacks.Clear();
            foreach (Action callback in callbacks) callback();
        }

        // Prints the strings drawn this frame, a string repeated back to back once, when they differ from the last ones printed.
        internal static void EndFrame()
        {
            string line = string.Join(" | ", Drawn);
            Drawn.Clear();
            if (line != LastDrawLine) { LastDrawLine = line; Print(line); }
        }
    }

    internal class CompletedResult : IAsyncResult
    {
        object state;
        System.Threading.ManualResetEvent handle = new System.Threading.ManualResetEvent(true);
        internal CompletedResult(object state) { this.state = state; }
        public object AsyncState { get { return state; } }
        public System.Threading.WaitHandle AsyncWaitHandle { get { return handle; } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }
}
