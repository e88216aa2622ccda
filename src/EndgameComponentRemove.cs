/*
 * At Start, destroys every listed component if the chosen profile has reached the endgame. The
 * check runs once, so a later change to the flag has no effect here.
 */
using UnityEngine;
using Zenject;

public class EndgameComponentRemove : MonoBehaviour
{
    [SerializeField] private Component[] Components;
    
    [Inject] private ProfileEntityContainer Container;

    private void Start()
    {
        if (!Container.ChooseEntity.IsEndGame)
        {
            return;
        }

        for (int i = 0; i < Components.Length; i++)
        {
            Destroy(Components[i]);
        }
    }
}
