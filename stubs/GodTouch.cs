/*
 * Stand-in for the GodTouch touch-input library (not the library itself), written from its caller:
 * the phase and position of the one touch, read from Input's mouse button 0.
 */
using UnityEngine;

namespace GodTouches
{
    public enum GodPhase { None, Began, Moved, Stationary, Ended, Canceled }

    public static class GodTouch
    {
        public static GodPhase GetPhase()
        {
            if (Input.GetMouseButtonDown(0)) return GodPhase.Began;
            if (Input.GetMouseButtonUp(0)) return GodPhase.Ended;
            return Input.GetMouseButton(0) ? GodPhase.Stationary : GodPhase.None;
        }

        public static Vector3 GetPosition() => Input.mousePosition;
    }
}
