using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Windows.Core
{
    /// <summary>
    /// Static front of the window system: every caller opens and closes windows by id through it.
    /// The scene's instance builds the WindowsPool under Content, injects it from the scene's
    /// container and resolves ids to the listed WindowAssets; StartWindow is opened as the bottom
    /// of the history.
    /// </summary>
    [DisallowMultipleComponent]
    public class WindowsAggregator : MonoBehaviour
    {
        [SerializeField] private Transform Content;
        [SerializeField] private WindowAsset[] WindowAssets = new WindowAsset[0];
        [SerializeField] private WindowAsset StartWindow;

        [Inject] private DiContainer Container;

        private static WindowsAggregator Instance;

        private WindowsPool Pool;
        private IDictionary<string, WindowAsset> Assets = new Dictionary<string, WindowAsset>();

        /// <summary>
        /// Raised with the id of every window once its close has finished.
        /// </summary>
        public static event Action<string> OnCloseWindow;

        private void Awake()
        {
            Pool = new WindowsPool(Content);
            Container.Inject(Pool);
            foreach (var asset in WindowAssets)
                Assets[asset.ID] = asset;

            Instance = this;
        }

        private void Start()
        {
            if (StartWindow)
                SetWindow(StartWindow.ID);
        }

        private void OnDestroy()
        {
            Pool.Dispose();
            // A newer scene may already have set its own instance.
            if (Instance == this)
                Instance = null;
        }

        /// <summary>
        /// Opens the window with this id on top; with closePrev the current top window closes
        /// first. Opening the window already on top does nothing.
        /// </summary>
        public static void SetWindow(string id, bool closePrev = false)
        {
            Instance.Pool.SetWindow(Instance.Assets[id], closePrev);
        }

        /// <summary>
        /// Closes the window with this id and refocuses the one underneath; OnCloseWindow follows
        /// when the close has finished. The bottom window is never closed.
        /// </summary>
        public static void CloseWindow(string id)
        {
            Instance.Pool.CloseWindow(id, () => OnCloseWindow?.Invoke(id));
        }

        /// <summary>
        /// Closes every window beneath the current one.
        /// </summary>
        public static void DisableAllPrevWindows()
        {
            Instance.Pool.ClearHistory();
        }

        public static bool IsWindowOpened(WindowAsset window)
        {
            return Instance.Pool.IsOpened(window);
        }
    }
}
