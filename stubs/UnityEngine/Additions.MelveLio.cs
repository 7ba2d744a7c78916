// Stands in for the Unity engine (UnityEngine), addition for MelveLio's buttons and input manager:
// the button edges the engine reports for one frame (Input.GetButtonDown/GetButtonUp).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class Input
    {
        private static readonly HashSet<string> s_ButtonsHeld = new HashSet<string>();
        private static readonly HashSet<string> s_ButtonsDown = new HashSet<string>();
        private static readonly HashSet<string> s_ButtonsUp = new HashSet<string>();

        /// <summary>
        /// Called by the frame loop as a frame begins: a button held now and not at the last frame
        /// went down, one held then and not now went up. Nothing counts as held before the first
        /// frame after EngineLoop.Reset.
        /// </summary>
        internal static void BeginFrame()
        {
            if (Time.frameCount == 1) s_ButtonsHeld.Clear();
            s_ButtonsDown.Clear();
            s_ButtonsUp.Clear();
            foreach (string b in s_Buttons) if (!s_ButtonsHeld.Contains(b)) s_ButtonsDown.Add(b);
            foreach (string b in s_ButtonsHeld) if (!s_Buttons.Contains(b)) s_ButtonsUp.Add(b);
            s_ButtonsHeld.Clear();
            s_ButtonsHeld.UnionWith(s_Buttons);
        }
    }
}
