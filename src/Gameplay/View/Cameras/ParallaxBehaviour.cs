/*
 * Moves groups of background layers by a fraction of a target's per-frame movement to create
 * parallax. For groups flagged RepeatStepEdge, Start clones each sprite one height above and
 * below, adds the clones to the group and can place a one-off object on a random tile. Init
 * records start positions of the other groups and aligns everything through ResetPosition. Update
 * passes the target's movement since the last frame to UpdatePosition. UpdatePosition shifts every
 * object by that delta times the group speed and wraps repeating tiles vertically around the
 * target.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.View.Cameras
{
    /// <summary>
    /// Serialized settings for one layer set plus runtime state filled by Start and Init; the
    /// non-serialized fields start empty.
    /// </summary>
    [System.Serializable]
    public class ParallaxGroup
    {
        public float ParallaxSpeed;
        public bool RepeatStepEdge;
        public List<Transform> Objects;
        public Transform OnceObject;
        [System.NonSerialized] public List<SpriteRenderer> Renderers = new List<SpriteRenderer>();
        [System.NonSerialized] public Vector3 Size;
        [System.NonSerialized] public bool OnceObjectIsGenerated;

        /// <summary>
        /// Filled by Init only for groups without RepeatStepEdge, and ResetPosition restores only
        /// groups where it is set.
        /// </summary>
        [System.NonSerialized] public Vector3[] StartRenderersLocalPositions;
    }

    public class ParallaxBehaviour : MonoBehaviour
    {
        [SerializeField] private List<ParallaxGroup> Groups;
        /// <summary>
        /// Disabled axes are zeroed out of each delta; y is off by default.
        /// </summary>
        [SerializeField] private bool IsMovingX = true, IsMovingY;

        [SerializeField] private Transform FirstTargetPosition;
        [SerializeField] private bool IsAutoInit;
        [SerializeField] private bool IsIgnoreChangeTrigger;

        private bool IsInit;
        private bool IsLockedParallax;
        /// <summary>
        /// Target position already applied; each UpdatePosition moves objects by the target's
        /// movement since this point.
        /// </summary>
        private Vector3 TargetPositionLast;
        private Transform Target;

        public Transform CurrentTarget => Target;
        public Vector3 TargetPosition => Target.position;
        public bool IgnoreChangeTrigger => IsIgnoreChangeTrigger;

        void Start()
        {
            // Read before cloning, from the first ITierParallaxPart found, and later applied to
            // the one-off object.
            var weather = GetCurrentWeather();
            for (int groupIndex = 0; groupIndex < Groups.Count; groupIndex++)
            {
                if (Groups[groupIndex].RepeatStepEdge)
                {
                    for (int groupObjectIndex = 0; groupObjectIndex < Groups[groupIndex].Objects.Count; groupObjectIndex++)
                    {
                        if (Groups[groupIndex].Objects[groupObjectIndex].TryGetComponent<SpriteRenderer>(out var spriteRenderer))
                        {
                            Groups[groupIndex].Renderers.Add(spriteRenderer);
                            // Overwritten for each sprite, so the last sprite's size stands for
                            // the whole group when wrapping.
                            Groups[groupIndex].Size = spriteRenderer.bounds.size;

                            // The original plus one copy a full sprite height below and one above
                            // form a three-tile column centred on the original.
                            Vector3 topObjectPosition = spriteRenderer.transform.position;
                            topObjectPosition.y -= spriteRenderer.bounds.size.y;

                            Vector3 botObjectPosition = spriteRenderer.transform.position;
                            botObjectPosition.y += spriteRenderer.bounds.size.y;

                            SpriteRenderer topGroup = Instantiate(spriteRenderer, spriteRenderer.transform.parent);
                            topGroup.transform.position = topObjectPosition;
                            topGroup.name = spriteRenderer.name + "left";
                            SpriteRenderer botGroup = Instantiate(spriteRenderer, spriteRenderer.transform.parent);
                            botGroup.transform.position = botObjectPosition;
                            botGroup.name = spriteRenderer.name + "right";

                            topGroup.transform.localScale += Vector3.up / 100f;
                            botGroup.transform.localScale += Vector3.up / 100f;

                            Groups[groupIndex].Renderers.Add(topGroup);
                            Groups[groupIndex].Renderers.Add(botGroup);
                        }
                    }

                    // Adds the clones to Objects so UpdatePosition moves them with the group;
                    // Contains keeps the originals from being listed twice.
                    for (int groupObjectIndex = 0; groupObjectIndex < Groups[groupIndex].Renderers.Count; groupObjectIndex++)
                    {
                        if (!Groups[groupIndex].Objects.Contains(Groups[groupIndex].Renderers[groupObjectIndex].transform))
                            Groups[groupIndex].Objects.Add(Groups[groupIndex].Renderers[groupObjectIndex].transform);
                    }

                    if (Groups[groupIndex].OnceObject)
                    {
                        // Any tile, original or clone, can become the parent of the single
                        // OnceObject instance.
                        int randomObject = Random.Range(0, Groups[groupIndex].Renderers.Count);
                        if (Instantiate(Groups[groupIndex].OnceObject, Groups[groupIndex].Renderers[randomObject].transform)
                            .TryGetComponent<ITierParallaxPart>(out var parallaxPart))
                        {
                            parallaxPart.ApplyWeather(weather);
                        }
                    }
                }
            }
            if (IsAutoInit)
            {
                Init();
            }
        }

        /// <summary>
        /// Returns the weather of the first ITierParallaxPart found in group order, or Day if there
        /// is none.
        /// </summary>
        public WeatherType GetCurrentWeather()
        {
            for (int groupIndex = 0; groupIndex < Groups.Count; groupIndex++)
            {
                for (int groupObjectIndex = 0; groupObjectIndex < Groups[groupIndex].Objects.Count; groupObjectIndex++)
                {
                    if (Groups[groupIndex].Objects[groupObjectIndex].TryGetComponent<ITierParallaxPart>(out var part))
                        return part.Weather;
                }
            }
            return WeatherType.Day;
        }

        public void Init()
        {
            // Runs once; later calls do nothing, so the recorded start positions stay those of the
            // first Init.
            if (IsInit)
            {
                return;
            }

            Target = Camera.main.transform;
            IsInit = true;
            for (int groupIndex = 0; groupIndex < Groups.Count; groupIndex++)
            {
                if (Groups[groupIndex].RepeatStepEdge == false)
                {
                    var group = Groups[groupIndex];
                    if (group.StartRenderersLocalPositions == null)
                    {
                        group.StartRenderersLocalPositions = new Vector3[Groups[groupIndex].Objects.Count];
                    }

                    for (int groupObjectIndex = 0; groupObjectIndex < Groups[groupIndex].Objects.Count; groupObjectIndex++)
                    {
                        Groups[groupIndex].StartRenderersLocalPositions[groupObjectIndex] = Groups[groupIndex].Objects[groupObjectIndex].localPosition;
                    }
                }
            }

            ResetPosition();
        }

        public void ResetPosition()
        {
            if (!IsInit)
            {
                return;
            }

            for (int groupIndex = 0; groupIndex < Groups.Count; groupIndex++)
            {
                // Repeating groups have no recorded positions and stay wherever wrapping left
                // them.
                if (Groups[groupIndex].StartRenderersLocalPositions != null)
                {
                    for (int groupObjectIndex = 0; groupObjectIndex < Groups[groupIndex].Objects.Count; groupObjectIndex++)
                    {
                        Groups[groupIndex].Objects[groupObjectIndex].localPosition = Groups[groupIndex].StartRenderersLocalPositions[groupObjectIndex];
                    }
                }
            }

            // The reference point is FirstTargetPosition, or this object when that is unset. The
            // delta from it to the target is applied once, so layers start offset as if the target
            // had moved from that point.
            if(FirstTargetPosition)
                TargetPositionLast = FirstTargetPosition.position;
            else
                TargetPositionLast = transform.position;

            if (Target == null)
                Target = Camera.main.transform;
            UpdatePosition(TargetPosition - TargetPositionLast);
            TargetPositionLast = TargetPosition;
        }

        public void SetLock(bool isLocked)
        {
            // While locked, Update skips and TargetPositionLast stays put, so unlocking applies
            // all the movement made meanwhile in one step.
            IsLockedParallax = isLocked;
        }

        public void SetTarget(Transform target)
        {
            // Ignored when IsIgnoreChangeTrigger is set. A new target is not re-baselined, so the
            // next Update applies the gap between it and the previous target's last position.
            if (IsIgnoreChangeTrigger)
            {
                return;
            }
            Target = target;
        }

        public void ResetTarget()
        {
            // Does nothing when there is no main camera.
            if (Camera.main)
                SetTarget(Camera.main.transform);
        }

        void Update()
        {
            if (IsInit && !IsLockedParallax)
            {
                UpdatePosition(TargetPosition - TargetPositionLast);
            }
        }

        private void UpdatePosition(Vector3 delta)
        {
            if (!IsMovingX)
            {
                delta.x = 0;
            }

            if (!IsMovingY)
            {
                delta.y = 0;
            }
            delta.z = 0;

            // Recorded before objects move and regardless of disabled axes, so movement on those
            // axes is discarded, not saved up.
            TargetPositionLast = TargetPosition;

            for (int groupIndex = 0; groupIndex < Groups.Count; groupIndex++)
            {
                // A speed of 1 keeps a layer fixed to the target on enabled axes; 0 leaves it
                // still.
                var calculatedDelta = delta * Groups[groupIndex].ParallaxSpeed;
                for (int groupObjectIndex = 0; groupObjectIndex < Groups[groupIndex].Objects.Count; groupObjectIndex++)
                {
                    Groups[groupIndex].Objects[groupObjectIndex].position += calculatedDelta;
                }

                if (Groups[groupIndex].RepeatStepEdge)
                {
                    // Groups whose Objects had no SpriteRenderer have no tiles to wrap.
                    if (Groups[groupIndex].Renderers.Count <= 0)
                        continue;
                    var lastPositioin = Groups[groupIndex].Renderers[0].transform.position;
                    for (int groupObjectIndex = 0; groupObjectIndex < Groups[groupIndex].Renderers.Count; groupObjectIndex++)
                    {
                        lastPositioin = Groups[groupIndex].Renderers[groupObjectIndex].transform.position;
                        var sizeY = Groups[groupIndex].Size.y;
                        // A tile more than 1.5 heights from the target's y jumps 3 heights toward
                        // it, the span of the three-tile column. Example: with height 10, a tile
                        // at 0 and the target at 16, 16 > 15, so the tile moves to 30.
                        if (TargetPosition.y > lastPositioin.y + sizeY * 1.5f)
                        {
                            lastPositioin.y += sizeY * 3f;
                        }
                        else if (TargetPosition.y < lastPositioin.y - sizeY * 1.5f)
                        {
                            lastPositioin.y -= sizeY * 3f;
                        }
                        Groups[groupIndex].Renderers[groupObjectIndex].transform.position = lastPositioin;
                    }
                }
            }
        }
    }
}
