/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;
using Zenject;

public class CoreEntity : MonoBehaviour
{
    
}
