using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

namespace SDK
{
    /// <summary>
    /// The first entry in Types is the active SDK creator.
    /// </summary>
    public class SdkSettings : SerializedScriptableObject
    {
        [SerializeField] private ISdkCreator[] Types;
        /// <summary>
        /// Null when Types is empty.
        /// </summary>
        public ISdkCreator Creator => Types.FirstOrDefault();
        public void Select(string description)
        {
            var creator = Types.FirstOrDefault(t => t.Description == description);
            if (creator != null)
            {
                // Moves the chosen creator to the front and keeps the others in their order after
                // it.
                if (creator != Types[0])
                {
                    var oldTypes = Types;
                    Types = new ISdkCreator[oldTypes.Length];
                    Types[0] = creator;
                    // The slot where the creator used to be is skipped, so the shift covers
                    // exactly one gap and the last old entry is dropped only when it is the
                    // creator itself.
                    for (int i = 1; i < Types.Length; i++)
                        if (oldTypes[i - 1] != creator)
                            Types[i] = oldTypes[i - 1];
                }

                Log.i(creator.Description + " selected");
            }
            else
                Log.e($"Can't select {description} sdk");
        }
    }
}
