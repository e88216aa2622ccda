/*
 * Plays a state's frames from AnimationStateModel on a SpriteRenderer, either looping or returning
 * to a looping Idle when a one-shot run ends. Each SetAnimation call cancels the previous token,
 * so only the newest PlayAnimation chain keeps changing the sprite.
 */
using System.Threading;

using System.Threading.Tasks;

using UnityEngine;



public class AnimationStateView : MonoBehaviour

{

    [SerializeField] private AnimationStateModel AnimationsContainer;

    [SerializeField] private SpriteRenderer View;



    private CancellationTokenSource Source;



    public AnimationState CurrentState { get; private set; }



    private void Start()

    {

        SetAnimation(AnimationState.Idle, true);

    }



    public void SetAnimation(AnimationState state, bool isLoop)

    {

        // Requesting the state already playing does nothing, so repeated calls don't restart the
        // animation.
        if (CurrentState == state) return;



        AnimationsContainer.GetAnimationData(state, out var sprites, out var deltaTime);

        // A state with no frames leaves the current animation running and CurrentState unchanged.
        if (sprites.Count <= 0) return;



        Source?.Cancel();

        Source = new CancellationTokenSource();



        CurrentState = state;



        PlayAnimation(sprites, deltaTime, isLoop, Source.Token);

    }



    private async void PlayAnimation(System.Collections.Generic.List<Sprite> sprites, float deltaTime, bool isLoop, CancellationToken token)

    {

        var awaiting = System.TimeSpan.FromSeconds(deltaTime);

        foreach (var sprite in sprites)

        {

            if (!View)

                return;



            View.sprite = sprite;

            await Task.Delay(awaiting);

            // The token is checked after the wait, so a chain cancelled mid-wait returns before it
            // touches the sprite again.
            if (token.IsCancellationRequested)

                return;

        }



        // A looping run restarts the same list with the same token.
        if (isLoop) 

            PlayAnimation(sprites, deltaTime, true, token);



        else SetAnimation(AnimationState.Idle, true);

    }

}
