using System;
using UnityEngine.UI;

/// <summary>
/// Makes a Button awaitable: the awaiter completes on the next click.
/// </summary>
public static class ButtonAwaitableExtensions
{
    public static IAwaitable GetAwaiter(this Button button)
    {
        return new ButtonAwaiter(button);
    }

    /// <summary>
    /// Listens from its creation, so a click before OnCompleted still counts; the listener is
    /// removed on the click or on Dispose, whichever comes first.
    /// </summary>
    private sealed class ButtonAwaiter : IAwaitable
    {
        private readonly Button Button;
        private Action Continuation;

        public ButtonAwaiter(Button button)
        {
            Button = button;
            Button.onClick.AddListener(OnClick);
        }

        public bool IsCompleted { get; private set; }

        public void GetResult()
        {
        }

        public void OnCompleted(Action continuation)
        {
            if (IsCompleted)
            {
                continuation();
                return;
            }

            Continuation = continuation;
        }

        public void Dispose()
        {
            Button.onClick.RemoveListener(OnClick);
            Continuation = null;
        }

        private void OnClick()
        {
            IsCompleted = true;
            Button.onClick.RemoveListener(OnClick);
            var continuation = Continuation;
            Continuation = null;
            continuation?.Invoke();
        }
    }
}
