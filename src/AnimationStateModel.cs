/*
 * Holds a serialized list of per-state sprite animations and returns the frames and per-frame
 * delay for a requested state; an unknown state yields an empty list and zero delay.
 */
using Balance;

using System;

using System.Collections.Generic;

using System.Linq;

using UnityEngine;



public class AnimationStateModel : BalanceObject

{

    [SerializeField] private Animation[] Animations;



    public void GetAnimationData(AnimationState state, out List<Sprite> sprites, out float deltaTime)

    {

        sprites = new List<Sprite>();

        deltaTime = 0;



        // If several entries share a state, the first one wins.
        var selected = Animations.FirstOrDefault(animation => animation.State == state);

        if(selected == null)

            return;



        sprites.AddRange(selected.Sprites);

        // Total show time is spread evenly over the frames, e.g. 1.2 s over 4 sprites gives 0.3 s
        // per frame.
        deltaTime = selected.TimeToShow / selected.Sprites.Count;

    }



    [Serializable]

    private class Animation

    {

        public AnimationState State;

        public float TimeToShow;

        public List<Sprite> Sprites;

    }

}
