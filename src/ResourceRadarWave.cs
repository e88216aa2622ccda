/*
 * Holds a serialized Animator reference for the radar wave object and has no behaviour of its own.
 */
using UnityEngine;

public class ResourceRadarWave : MonoBehaviour
{
    [SerializeField] private Animator Animator;
}
