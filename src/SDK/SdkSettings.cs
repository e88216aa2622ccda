/*
 * Holds the serialized SDK creators, of which the first entry is the active one. Select reorders
 * the array to make the matched creator active.
 */
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

namespace SDK
{
    public class SdkSettings : SerializedScriptableObject
    {
        [SerializeField] private ISdkCreator[] Types;
        public ISdkCreator Creator => Types.FirstOrDefault();
        public void Select(string description)
        {
            // The first creator with a matching Description wins. With no match, the order stays
            // unchanged and an error is logged.
            var creator = Types.FirstOrDefault(t => t.Description == description);
            if (creator != null)
            {
                // A creator that is already first needs no reorder. For example, [A, B, C] with C
                // selected becomes [C, A, B].
                if (creator != Types[0])
                {
                    var oldTypes = Types;
                    Types = new ISdkCreator[oldTypes.Length];
                    Types[0] = creator;
                    // The creator's old slot is skipped, so every other entry moves up behind it
                    // and none is dropped.
                    for (int i = 0, next = 1; i < oldTypes.Length; i++)
                        if (oldTypes[i] != creator)
                            Types[next++] = oldTypes[i];
                }

                Log.i(creator.Description + " selected");
            }
            else
                Log.e($"Can't select {description} sdk");
        }
    }
}
