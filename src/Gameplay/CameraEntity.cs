/*
 * Moves and zooms the scene camera from a stack of camera descriptions kept in ascending priority,
 * with the last entry active. Triggers added with AddTrigger push descriptions through OnTrigger
 * and drop them through OnTriggerEnd. Tick lerps the orthographic size toward the active size.
 * Beyond the stopping distance, it restarts an async AddMove toward the active position plus
 * AdditivePosition. PostInit snaps the camera to the top description and only then lets Tick run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Gameplay.View.Cameras;
using Shared;
using UnityEngine;
using Zenject;

namespace Gameplay
{
    public class CameraEntity : SessionEntityBase, ITickable
    {
        public bool EnablingMove { get; set; } = true;
        public Vector3 AdditivePosition { get; set; } = Vector3.zero;

        public Camera Camera { get; private set; }

        /// <summary>
        /// Null until a trigger pushes a description.
        /// </summary>
        public CameraDescriptionBase CurrentDescription => CurrentDescriptions.Count > 0 ? CurrentDescriptions[CurrentDescriptions.Count - 1] : null;
        private IList<ICameraTrigger> Views = new List<ICameraTrigger>();
        private IList<CameraDescriptionBase> CurrentDescriptions = new List<CameraDescriptionBase>();

        /// <summary>
        /// Cancels the running AddMove loop and is replaced whenever a move is superseded.
        /// </summary>
        private CancellationTokenSource Source;

        private Vector3 CachedPositionVector;

        /// <summary>
        /// SizeT is zoom progress from 0 to 1, and Size holds the orthographic size the zoom starts
        /// from.
        /// </summary>
        private float SizeT;
        private float Size;
        private bool IsFree;
        private bool CameraMoving;
        private bool IsPrepared;

        public CameraEntity()
        {
            Camera = Camera.main;
            if (Camera == null)
                Camera = Camera.current;
            Source = new ();
        }

        public override void PostInit()
        {
            base.PostInit();
            // Needs a description already on the stack. Setting SizeT to 1 below makes Tick hold
            // this size rather than animate to it.
            Camera.orthographicSize = CurrentDescription.Size;
            CachedPositionVector.x = CurrentDescription.CameraPosition.x;
            CachedPositionVector.y = CurrentDescription.CameraPosition.y;
            CachedPositionVector.z = Camera.transform.position.z;
            Camera.transform.position = CachedPositionVector;
            SizeT = 1;
            IsPrepared = true;
        }

        private void OnTriggerEnd(CameraDescriptionBase Obj)
        {
            if (!Camera)
                return;

            // Only ending the active description restarts the zoom, from the current size toward
            // whichever entry becomes active next.
            if (CurrentDescription == Obj)
            {
                Size = Camera.orthographicSize;
                SizeT = 0;
            }

            while (CurrentDescriptions.Contains(Obj))
                CurrentDescriptions.Remove(Obj);
        }

        private void OnTrigger(CameraDescriptionBase description)
        {
            if (CurrentDescription == description)
                return;
            // A strictly higher priority becomes active at once: the current size is captured, the
            // running move is cancelled and the zoom restarts.
            if (CurrentDescriptions.Count == 0 || description.Priority > CurrentDescription.Priority)
            {
                CurrentDescriptions.Add(description);

                Size = Camera.orthographicSize;
                Source.Cancel();
                Source = new();
                SizeT = 0;
                return;
            }

            // Walks from the top down to keep ascending order; an equal priority lands below
            // existing entries of that priority.
            for (var i = CurrentDescriptions.Count - 1; i >= 0; i--)
            {
                if (CurrentDescriptions[i] == description)
                    return;
                if (CurrentDescriptions[i].Priority >= description.Priority)
                {
                    // Reaching the bottom with every entry at least as high puts the description first, and
                    // the loop then ends because i becomes -1.
                    if (i == 0)
                        CurrentDescriptions.Insert(i, description);
                }
                else
                {
                    // Example: with priorities [1, 3] and a new 2, i = 1 passes 3 and i = 0 finds
                    // 1 < 2, so the new entry is inserted at 1, giving [1, 2, 3].
                    CurrentDescriptions.Insert(i + 1, description);
                    return;
                }
            }
        }

        public void AddTrigger(ICameraTrigger trigger)
        {
            Views.Add(trigger);
            trigger.OnTriggerStart += OnTrigger; 
            trigger.OnTriggerEnd += OnTriggerEnd;
        }
        public void RemoveTrigger(ICameraTrigger trigger)
        {
            Views.Remove(trigger);
            trigger.OnTriggerEnd -= OnTriggerEnd;
            trigger.OnTriggerStart -= OnTrigger;
        }

        public override void Deinit(Action callback)
        {
            Views.ForEach(view => view.OnTriggerEnd -= OnTriggerEnd);
            Views.ForEach(view => view.OnTriggerStart -= OnTrigger);
            Source.Cancel();
            base.Deinit(callback);
        }

        public Vector2 GetResolution()
            => new (Screen.currentResolution.width, Screen.currentResolution.height);

        public void Tick()
        {
            if (!EnablingMove || !IsPrepared) return;
            var description = CurrentDescription;
            if (!description)
                return;

            CachedPositionVector.x = description.CameraPosition.x;
            CachedPositionVector.y = description.CameraPosition.y;
            CachedPositionVector.z = Camera.transform.position.z;
            {
                if (description.Size > 0)
                {
                    // Mathf.Lerp clamps t, so once SizeT passes 1 the size stays at the target. A
                    // target Size of 0 or less leaves the zoom alone.
                    Camera.orthographicSize = Mathf.Lerp(Size, description.Size, SizeT);
                    SizeT += Time.unscaledDeltaTime * description.ChangeCameraSizeSpeed;
                }
            }

            // z is copied from the camera, so only x and y count. Out of range, each frame cancels
            // the previous move and starts a new one. In range, a non-zero offset starts a
            // five-times-faster move on the current token without cancelling anything.
            if (Vector3.Distance(CachedPositionVector, Camera.transform.position) > description.StoppingDistance)
            {
                Source.Cancel();
                Source = new();
                AddMove(description.ChangeCameraDataSpeed, CachedPositionVector, Source.Token);
            }
            else if (AdditivePosition != Vector3.zero)
                AddMove(description.ChangeCameraDataSpeed * 5, CachedPositionVector, Source.Token);
        }

        private async void AddMove(float speed, Vector3 position, CancellationToken token)
        {
            var t = 0f;
            // Each step closes a fraction t of the remaining gap and re-reads AdditivePosition. t
            // grows with unscaled time, so speed 2 at 60 fps ends after about 30 frames.
            while (t < 1f && !token.IsCancellationRequested && Camera)
            {
                Camera.transform.position = Vector3.LerpUnclamped(Camera.transform.position, position + AdditivePosition, t);
                await Task.Yield();
                t += Time.unscaledDeltaTime * speed;
            }
        }
    }
}
