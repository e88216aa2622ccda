using UnityEngine;

namespace Helpers
{
    public static class ContactPointExtensions
    {
        /// <summary>
        /// The world point where the contact touches.
        /// </summary>
        public static Vector3 GetHitPosition(this ContactPoint2D contact)
        {
            return contact.point;
        }
    }
}
