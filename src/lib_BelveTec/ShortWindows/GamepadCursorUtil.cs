/*
 * Mirrors Cursor.visible and records the last MonoBehaviour entered; LeftObject clears the record
 * only when the leaving object is the recorded one, so a late leave doesn't erase a newer entry.
 */
using UnityEngine;

namespace lib_BelveTec.ShortWindows
{
    public class GamepadCursorUtil
    {
        public static bool IsVisible => Cursor.visible;

        static MonoBehaviour lastEntered;

        public static void EnteredObject(MonoBehaviour enteredObject)
        {
            lastEntered = enteredObject;
        }

        public static void LeftObject(MonoBehaviour leftObject)
        {
            if (lastEntered == leftObject)
                lastEntered = null;
        }
    }
}
