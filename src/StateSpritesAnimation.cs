/*
 * Steps a SpriteRenderer through a sprite array over Duration seconds, forward or reversed, and
 * invokes an optional callback after the last frame's delay. Starting again cancels the previous
 * run, so its callback never fires.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using System.Threading;

using System.Threading.Tasks;



using UnityEngine;



public class StateSpritesAnimation : MonoBehaviour

{

    [SerializeField] private SpriteRenderer View;

    [SerializeField] private Sprite[] Sprites;

    [SerializeField] private float Duration;



    private CancellationTokenSource Source;

    private int CurrentState;



    public void StartAnimation(bool isInvert, Action onAnimationEndCallback = null) 

    {

        Source?.Cancel();

        Source = new CancellationTokenSource();



        // Reverse here is the LINQ extension, which yields a reversed sequence and leaves the
        // serialized array unchanged.
        var sprites = isInvert ?

            Sprites.Reverse()

            : Sprites;

        this.AnimationState(sprites, Source.Token, onAnimationEndCallback);

    }



    private async void AnimationState(IEnumerable<Sprite> sprites, CancellationToken token, Action onAnimationEndCallback) 

    {

        // The frame time uses the full array length, e.g. a Duration of 1 with 5 sprites gives 0.2
        // s per frame.
        var span = TimeSpan.FromSeconds(Duration / Sprites.Length);

        var i = 0;

        foreach (var sprite in sprites) 

        {

            if (token.IsCancellationRequested) return;



            View.sprite = sprite;



            // Because the token is passed to the delay, cancelling ends the wait early and the
            // rest of the method, including the callback, does not run.
            await Task.Delay(span, token);

            ++ i;

        }



        onAnimationEndCallback?.Invoke();

    }

}
