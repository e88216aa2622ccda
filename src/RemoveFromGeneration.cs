/*
 * When interacted with, passes the note key of the serialized location description to the injected
 * profile container's chosen entity through AddLastNoteKey.
 */
using UnityEngine;
using Zenject;

public class RemoveFromGeneration : InteractionTriggerView
{
    [Inject] private ProfileEntityContainer ProfileContainer;

    [SerializeField] private StoryLocationDescription Description;

    protected override void OnInteract()
    {
        ProfileContainer.ChooseEntity.AddLastNoteKey(Description.NoteKey);
    }
}
