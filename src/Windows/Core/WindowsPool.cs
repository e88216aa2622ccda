/*
 * Keeps one window instance per ID, created on first open under Content, plus a stack of IDs whose
 * top is the focused window. SetWindow pushes a window, optionally after the current one finishes
 * closing. CloseWindow and OpenPrevWindow close the top and refocus the window beneath it once the
 * close callback runs, while ClearHistory closes everything below the top. Both close paths refuse
 * when one entry or fewer remains, so the bottom window is kept.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Windows.Core
{
    public class WindowsPool : IDisposable
    {
        private Transform Content;
        public WindowsPool(Transform content) => Content = content;
        [Inject] private InjectedCreatingPrefabsFactory Factory;
        private IDictionary<string, Window> WindowsPoolDic = new Dictionary<string, Window>();
        private Stack<string> WindowsHistory = new Stack<string>();
        public string CurrentWindow => WindowsHistory.Count > 0 ? WindowsHistory.Peek() : string.Empty;
        public bool IsOpened(WindowAsset window) => WindowsHistory.Contains(window.ID);
        public void SetWindow(WindowAsset windowId, bool closePrev)
        {
            string prev = string.Empty;
            if (WindowsHistory.Count > 0)
            {
                prev = WindowsHistory.Peek();
                if (windowId.ID == prev)
                    return;

                // With closePrev the old top is not popped, so its ID stays in the history beneath
                // the new window, and the open waits for the close callback.
                if (closePrev && !string.IsNullOrEmpty(prev))
                {
                    WindowsPoolDic[prev].OnClose(() => Open(windowId));
                    return;
                }

                WindowsPoolDic[prev].IsFocus = false;
            }

            Open(windowId);
        }

        private void Open(WindowAsset windowId)
        {
            Window window = null;
            if (!WindowsPoolDic.TryGetValue(windowId.ID, out window))
            {
                // The prefab is deactivated so the copy is created inactive and its Awake runs
                // only after ID is set. The prefab is reactivated right after.
                windowId.Window.gameObject.SetActive(false);
                window = Factory.Instantiate<Window>(windowId.Window, Vector3.zero, Quaternion.identity, Content);
                window.ID = windowId.ID;
                windowId.Window.gameObject.SetActive(true);
                window.gameObject.SetActive(true);
                WindowsPoolDic.Add(windowId.ID, window);
            }

            // An ID already deeper in the history is pushed again, so one ID can appear more than
            // once.
            WindowsHistory.Push(windowId.ID);
            window.OnOpen();
            window.IsFocus = true;
        }

        public void CloseWindow(string id, Action callback)
        {
            if (WindowsHistory.Count <= 1)
                return;

            if (WindowsPoolDic.TryGetValue(id, out var window) && window.IsOpened)
                WindowsPoolDic[id].OnClose(() =>
                {
                    // Only the top entry is popped, so closing a window lower in the history
                    // leaves its ID there. For example, with [A, B] and B on top, closing B pops
                    // it and reopens and focuses A.
                    if (WindowsHistory.Peek() == id)
                    {
                        WindowsHistory.Pop();
                        WindowsPoolDic[id].IsFocus = false;
                    }
                    
                    WindowsPoolDic[WindowsHistory.Peek()].OnOpen();
                    WindowsPoolDic[WindowsHistory.Peek()].IsFocus = true;
                    callback();
                });
        }

        public void OpenPrevWindow()
        {
            if (WindowsHistory.Count <= 1)
                return;

            // The pop happens before the close animation, so CurrentWindow already reports the new
            // top while the old window closes.
            if (WindowsHistory.TryPop(out var window))
            {
                WindowsPoolDic[window].OnClose(() =>
                {
                    WindowsPoolDic[window].IsFocus = false;
                    if (WindowsHistory.TryPeek(out var newWindow))
                    {
                        WindowsPoolDic[newWindow].OnOpen();
                        WindowsPoolDic[newWindow].IsFocus = true;
                    }
                });
            }
        }

        /// <summary>
        /// Closes every window except the top one, one at a time, each after the previous close has
        /// finished. It returns at once to the caller, and it throws on an empty history. The
        /// history is trimmed at once, so a window set right after this stays on top.
        /// </summary>
        public async void ClearHistory()
        {
            var lastWindow = WindowsHistory.Pop();
            // A queue built from a stack enumerates the top first. For example, history D, C, B, A
            // with D on top keeps D and closes C, then B, then A.
            var closedWindows = new Queue<string>(WindowsHistory);
            WindowsHistory.Clear();
            WindowsHistory.Push(lastWindow);
            while (closedWindows.Count > 0)
            {
                var window = closedWindows.Dequeue();
                // A window set again meanwhile is back in the history and stays open.
                if (WindowsHistory.Contains(window))
                    continue;
                var isClosed = !WindowsPoolDic[window].IsOpened;
                if (!isClosed)
                    WindowsPoolDic[window].OnClose(() => isClosed = true);
                while (!isClosed)
                    await Task.Yield();
                WindowsPoolDic[window].IsFocus = false;
            }
        }
        
        /// <summary>
        /// Only the references are dropped; the window objects are not destroyed here.
        /// </summary>
        public void Dispose()
        {
            WindowsHistory.Clear();
            WindowsPoolDic.Clear();
        }

        public Window GetWindow(WindowAsset asset)
        {
            // Returns null for a window that was never opened through this pool.
            if (WindowsPoolDic.TryGetValue(asset.ID, out var window))
                return window;

            return null;
        }
    }
}
