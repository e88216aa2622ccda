/*
 * Makes a Button load a named scene through the injected LoadSceneEntity, with a flag for
 * initializing the session.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[RequireComponent(typeof(Button))]
public class LoadSceneButton : MonoBehaviour
{
    [SerializeField] private string loadingSceneName;
    [SerializeField] private bool isNeedInitSession;
    [Inject] private LoadSceneEntity LoadScene;

    private Button Button;

    private bool IsActiveCached;

    /// <summary>
    /// The setter keeps the cached flag and the button's interactable state in sync. It needs the
    /// Button cached in Awake, so setting it before Awake throws.
    /// </summary>
    public bool IsActive
    {
        get => IsActiveCached;
        set
        {
            IsActiveCached = value;
            Button.interactable = value;
        }
    }

    void Awake()
    {
        Button = GetComponent<Button>();
        Button.onClick.AddListener(OnButtonClick);
        IsActive = true;
    }

    void OnDestroy()
    {
        Button.onClick.RemoveListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
        // This guard also blocks clicks that arrive while IsActive is false.
        if (!IsActive)
            return;

        LoadScene.LoadSceneAsync(loadingSceneName, isNeedInitSession);
    }
}
