/*
 * A scene marker that exposes its serialized spawn point tag as read-only.
 */
using UnityEngine;

public class EnemySpawnPoint : MonoBehaviour {
    [SerializeField] private PointTag SpawnPointTag;

    public PointTag Tag => SpawnPointTag;
}
