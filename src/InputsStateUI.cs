/*
 * Shows on-screen input hints for the spider's current status, with one row per action made of
 * input icons and a translated label. Start subscribes to status, input-mode, rebinding and
 * language events, and each of them leads to OnChangeSpiderStatus, which rebuilds the rows under
 * Content. The input mode picks which StateInput array and icon set are used. Descriptions caches
 * the chosen array, keyed by status.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Zenject;

public class InputsStateUI : MonoBehaviour
{
    /// <summary>
    /// Serialized pair linking a spider status to the tip shown while the spider is in that status.
    /// </summary>
    [System.Serializable]
    private class StateInput
    {
        public SpiderEntity.SpiderStatus Status;
        public TipStateDescription Description;
    }
    /// <summary>
    /// Used for keyboard and mouse and for NONE. InputsGamepad serves every controller mode.
    /// </summary>
    [SerializeField] private StateInput[] Inputs;
    [SerializeField] private StateInput[] InputsGamepad;
    [SerializeField] private InputIconSpriteData InputIconKeyboardAndMouse;
    [SerializeField] private InputIconSpriteData InputIconPlaystation;
    [SerializeField] private InputIconSpriteData InputIconXbox;
    [SerializeField] private Transform Content;
    [SerializeField] private Transform PrefabInputs;

    [Inject] private SpiderEntity Spider;
    [Inject] PlayerInputSystemHandler PlayerInput;


    /// <summary>
    /// Both are set together by OnInputModeChanged, and OnChangeSpiderStatus reads them.
    /// </summary>
    InputIconSpriteData currentSpriteData;
    StateInput[] currentInputs;
    IDictionary<SpiderEntity.SpiderStatus, TipStateDescription> Descriptions;

    void Start()
    {
        Spider.OnChangeStatus += OnChangeSpiderStatus;
        InputModeUtil.OnInputModeChanged += OnInputModeChanged;
        InputModeUtil.OnChangeInputButton += UpdateData;
        Localization.OnLanguageChanged.AddListener(OnLanguageChanged);
        // Runs once now so that Descriptions and the icon set exist before the first redraw,
        // because OnChangeSpiderStatus dereferences Descriptions without a null check.
        OnInputModeChanged(InputModeUtil.CurrentInputMode);
    }


    private void OnDestroy()
    {
        // Removes the same four handlers Start added, so the static InputModeUtil and Localization
        // events stop calling into a destroyed object.
        Spider.OnChangeStatus -= OnChangeSpiderStatus;
        InputModeUtil.OnInputModeChanged -= OnInputModeChanged;
        InputModeUtil.OnChangeInputButton -= UpdateData;
        Localization.OnLanguageChanged.RemoveListener(OnLanguageChanged);
    }


    /// <summary>
    /// Generic gamepads share the Xbox icons, and NONE falls back to keyboard and mouse.
    /// </summary>
    void OnInputModeChanged(InputMode mode)
    {
        switch (mode)
        {
            case InputMode.NONE:
            case InputMode.KeyboardAndMouse:
                currentInputs = Inputs;
                currentSpriteData = InputIconKeyboardAndMouse;
                break;
            case InputMode.Gamepad:
            case InputMode.XBoxController:
                currentInputs = InputsGamepad;
                currentSpriteData = InputIconXbox;
                break;
            case InputMode.PSController:
                currentInputs = InputsGamepad;
                currentSpriteData = InputIconPlaystation;
                break;
        }

        // ToDictionary throws if two entries in the chosen array share a status, so each status
        // may appear at most once per array.
        Descriptions = currentInputs.ToDictionary(x => x.Status, y => y.Description);;



        UpdateData();

    }
    /// <summary>
    /// A binding change triggers a full redraw, so the rows are rebuilt from the current bindings.
    /// </summary>
    void UpdateData()
    {
        OnChangeSpiderStatus(Spider.CurrentStatus);
    }

    private void OnLanguageChanged(string language)
    {
        OnChangeSpiderStatus(Spider.CurrentStatus);
    }

    void OnChangeSpiderStatus(SpiderEntity.SpiderStatus status)
    {
        // The argument is replaced by Spider.CurrentStatus, so the redraw always reflects the
        // spider's status at call time, whatever the caller passed.
        status = Spider.CurrentStatus;

        if(!Content)
        {
            Debug.LogError("Not content!");
            return;
        }

        // With no tip for this status, the method returns before clearing Content, and the
        // previous rows stay visible.
        if(!Descriptions.ContainsKey(status))
        {
            return;
        }

        for (int i = 0; i < Content.childCount; i++)
        {
            Destroy(Content.GetChild(i).gameObject);

        }
        // Each pair maps a translation key to the input masks drawn as icons in one row.
        foreach (var pair in Descriptions[status].GeStringtMap(PlayerInput.InternalInput))
        {
            Transform panel = Instantiate(PrefabInputs, Content);

            Image preafabImage = panel.GetComponentInChildren<Image>();

            // Icons are cloned from the prefab's Image and placed at sibling index i, which keeps
            // the masks in order. A mask with no sprite in the current set is skipped and gets no
            // placeholder.
            for (int i = 0; i < pair.Value.Length; i++)
            {
                string inputMask = pair.Value[i];

                if(currentSpriteData.Sprites.ContainsKey(inputMask))
                {
                    Image siblinImage = Instantiate(preafabImage);
                    siblinImage.transform.SetParent(panel);
                    siblinImage.transform.SetSiblingIndex(i);
                    siblinImage.transform.localScale = Vector3.one;
                    siblinImage.transform.localPosition = Vector3.zero;
                    Sprite sprite = currentSpriteData.Sprites[inputMask];
                    if(siblinImage.TryGetComponent(out AspectRatioFitter aspectRatioImage) && sprite != null)
                    {
                        // For example, a sprite rect of 64 by 32 gives an aspect ratio of 2.
                        aspectRatioImage.aspectRatio = sprite.rect.width / sprite.rect.height;
                    }
                  
                    siblinImage.sprite = sprite;
                    siblinImage.SetNativeSize();
                }
            }
          


            // The template Image only serves as a source for the clones, so it is removed once the
            // row's icons exist.
            Destroy(preafabImage.gameObject);


            TMPro.TextMeshProUGUI text = panel.GetComponentInChildren<TMPro.TextMeshProUGUI>();
            // Creates a label when the prefab has none, so every row gets text.
            if (!text)
            {
                text = new GameObject("Text").AddComponent<TMPro.TextMeshProUGUI>();
                text.transform.SetParent(panel);
                text.transform.localScale = Vector3.one;
            }
            text.text = Localization.GetTranslation(pair.Key);
            LayoutRebuilder.ForceRebuildLayoutImmediate(panel as RectTransform);


        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(Content as RectTransform);
        // After the immediate rebuild, width control is turned off on each row and on Content, so
        // the layout groups stop setting their children's widths.
        for (int i = 0; i < Content.childCount; i++)
        {

            if(Content.GetChild(i).TryGetComponent(out HorizontalOrVerticalLayoutGroup horizontalOrVertical))
            {
                horizontalOrVertical.childControlWidth = false;
            }
        }
        Content.GetComponent<HorizontalOrVerticalLayoutGroup>().childControlWidth = false;
        // Runs another rebuild of Content after the next fixed update.
        StartCoroutine(ForceRebuildLayoutWithDelay());
    }

    private IEnumerator ForceRebuildLayoutWithDelay()
    {
        yield return new WaitForFixedUpdate();

        LayoutRebuilder.ForceRebuildLayoutImmediate(Content as RectTransform);
    }


}
