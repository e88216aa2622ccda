/*
 * Resets the object's world rotation to identity every frame, cancelling any rotation inherited
 * from parents.
 */
using UnityEngine;

public class LockRotation : MonoBehaviour
{
    private void Update()
    {
        transform.rotation = Quaternion.Euler(Vector3.zero);
    }
}
