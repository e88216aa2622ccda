/*
 * Logs "OnEndGame" whenever the injected world entity raises OnBreakCurrentHub, detaching when
 * this component is destroyed.
 */
using UnityEngine;
using Zenject;

public class OnEndGameVoidReceiver : MonoBehaviour
{
    [Inject] private WorldEntity WorldEntity;

    private void Awake()
    {
        WorldEntity.OnBreakCurrentHub += OnEndGame;
    }

    private void OnDestroy()
    {
        WorldEntity.OnBreakCurrentHub -= OnEndGame;
    }

    private void OnEndGame()
    {
        Debug.Log("OnEndGame");
    }
}
