/*
 * Runs the tutorials the chosen profile has not finished, in order, as one coroutine started after
 * session init, and keeps the tutorial popups that steps open through this object. Each popup is
 * stored under a key; showing under a key first hides whatever is already there. Deinit stops the
 * coroutine and destroys every popup still open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

/// <summary>
/// Runs the tutorials of TutorialSettings that the chosen profile has not finished, one after another,
/// once the session is inited, and shows the tutorial popups.
/// </summary>
public class TutorialGame : SessionEntityBase
{
    [Inject] private TutorialSettings Settings;
    [Inject] private ProfileEntityContainer Profiles;
    [Inject] private TimeEntity Time;
    [Inject] private PlayerInputSystemHandler Input;
    [Inject] private FoeEntity Foe;
    [Inject] private InjectedCreatingPrefabsFactory Factory;

    /// <summary>
    /// Keys are the asset or data object passed in. An asset's standard and custom popups share one
    /// key, so each replaces the other.
    /// </summary>
    private readonly Dictionary<object, GameObject> Messages = new Dictionary<object, GameObject>();
    private Coroutine Running;

    public override void PostInit()
    {
        base.PostInit();
        if (ShortAccess.Cheats.CheatTurnOffTutorial)
            return;

        var context = new TutorialContext
        {
            Foe = Foe,
            Profile = Profiles.ChooseEntity,
            Time = Time,
            Input = Input,
            Tutorial = this
        };
        Running = CoroutineHelper.LaunchCoroutine(Run(context));
    }

    public override void Deinit(Action callback)
    {
        if (Running != null)
            CoroutineHelper.CancelCoroutine(Running);
        Running = null;
        foreach (var message in Messages.Values)
            if (message)
                UnityEngine.Object.Destroy(message);
        Messages.Clear();
        base.Deinit(callback);
    }

    public void Create(TutorialMessageAsset asset) => Show(asset, asset.Message);

    public void Create(TutorialMessageData data) => Show(data, data);

    public void CreateCustom(TutorialMessageAsset asset)
    {
        Hide(asset);
        Messages[asset] = Factory.Instantiate(asset.Prefab);
    }

    public void Hide(TutorialMessageAsset asset) => Hide((object)asset);

    private void Show(object key, TutorialMessageData data)
    {
        Hide(key);
        var text = Factory.Instantiate(Settings.MessagePrefab);
        text.SetId(data.Term);
        Messages[key] = text.gameObject;
    }

    private void Hide(object key)
    {
        // The truth check skips popups Unity has already destroyed elsewhere.
        if (Messages.Remove(key, out var message) && message)
            UnityEngine.Object.Destroy(message);
    }

    private IEnumerator Run(TutorialContext context)
    {
        foreach (var tutorial in Settings.Tutorials)
        {
            // With no chosen profile every tutorial is skipped. Finished ones are matched by Id.
            if (context.Profile == null || context.Profile.Tutorials.Contains(tutorial.Id))
                continue;

            foreach (var action in tutorial.Actions)
                yield return action.Handle(context);

            // Saved only after every step completes, so a tutorial cut off by Deinit is not
            // recorded.
            context.Profile.SaveTutorial(tutorial);
        }

        Running = null;
    }
}
