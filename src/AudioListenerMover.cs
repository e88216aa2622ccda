/*
 * Moves the manager's listener onto this object when it starts.
 */
using UnityEngine;

public class AudioListenerMover : MonoBehaviour
{
    void Start()
    {
        AdvancedAudioManager.UpdateListener(transform);
    }
}
