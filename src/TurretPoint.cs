/*
 * Empty marker component; TurretEntity waits for one in the scene and creates turrets at it.
 */
using UnityEngine;

public class TurretPoint : MonoBehaviour
{
    
}
