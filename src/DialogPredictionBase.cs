/*
 * Base for one-time dialogs. A dialog may start while its name is absent from the profile's read
 * list and the subclass condition holds. SetDirty records the name, so the dialog is not offered
 * again. Injection must run before either member is used.
 */
using System;
using UnityEngine;
using Zenject;

[Serializable]
public abstract class DialogPredictionBase : IDialogPrediction
{
    [SerializeField] private StoryLocationDescription.Dialog[] Dialogs;

    protected ProfileEntityContainer Container;

    protected abstract string PredictionName { get; }
    protected abstract bool CanStartPrediction { get; }

    public bool IsStartPrediction => !Container.ChooseEntity.MetashopDialogsReaded.Contains(PredictionName) && CanStartPrediction;

    public StoryLocationDescription.Dialog[] Dialog => Dialogs;

    [Inject]
    private void Inject(ProfileEntityContainer container)
    {
        Container = container;
    }

    public void SetDirty()
    {
        // Adding only while the dialog can start keeps a name from being added twice.
        if (IsStartPrediction)
        {
            Container.ChooseEntity.MetashopDialogsReaded.Add(PredictionName);
        }
    }
}
