/*
 * Marker component: projectiles whose description allows detonation detonate on touching it.
 */
using UnityEngine;

public class Detonator: MonoBehaviour
{
    
}
