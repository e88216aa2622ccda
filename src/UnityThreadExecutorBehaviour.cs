/*
 * Empty component with no members; it adds no behaviour to its object.
 */
using UnityEngine;

public class UnityThreadExecutorBehaviour : MonoBehaviour
{
    
}
