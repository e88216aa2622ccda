/*
 * Drives one ability button: an icon whose fill refills over the cooldown the player entity
 * returns on activation, and a hover tooltip. Init wires the button to Activate and registers an
 * enable/disable callback with the player. Update advances the fill while the icon is not usable,
 * and a finished refill plays an effect and sound once.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

[RequireComponent(typeof(Button))]
public class AbilityIconUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    public bool IsSelected => PopupObject.activeSelf;

    [SerializeField]
    private Image Icon;
    [SerializeField]
    private Image DisableIcon;
    [SerializeField]
    private InputIconImage InputImage;
    [SerializeField]
    private Animator AnimatorFx;
    [SerializeField]
    private AudioClipContext CooldownedSound;
    [SerializeField]
    private GameObject PopupObject;
    [SerializeField]
    private LocalizedTextMeshProUGUI Header;
    [SerializeField]
    private LocalizedTextMeshProUGUI Description;
    [SerializeField]
    private float TooltipTimer = 5f;

    private float Cooldown = 10f;

    [Inject]
    private PlayerEntity Player;
    [Inject]
    private TimeEntity Time;
    [Inject]
    private SpiderEntity Spider;

    private string Name;
    private float CurrentAmount = 0f;
    /// <summary>
    /// Decided by the icon fill, not CurrentAmount, and false while time is paused.
    /// </summary>
    private bool CanUse => Icon.fillAmount >= 1  && !Time.IsPaused;
    private bool IsDisabled;

    private Button ButtonCashed;
    private Button Button
    {
        get
        {
            if (!ButtonCashed)
            {
                ButtonCashed = GetComponent<Button>();
            }

            return ButtonCashed;
        }
    }


    public async void Init(string name, string headerTerm, string descriptionTerm,
        Sprite enableIcon, Sprite disableIcon, string inputKey)
    {
        Icon.fillAmount = 1f;
        CurrentAmount = 1f;
        Name = name;
        Icon.sprite = enableIcon;
        DisableIcon.sprite = disableIcon;

        Button.onClick.RemoveAllListeners();
        Button.onClick.AddListener(Activate);

        // Acts only when the enabled state changes. Emptying the fill makes CanUse false, so
        // Update resumes and copies CurrentAmount back, replaying the ready effect if the cooldown
        // had already finished.
        Player.InitAbility(name, (b) =>
        {
            if (IsDisabled == !b)
            {
                return;
            }

            IsDisabled = !b;
            Icon.fillAmount = 0f;
        });

        Header.SetId(headerTerm);
        Description.SetId(descriptionTerm);

        // The input icon and popup hiding happen 100 ms later, after Init has returned to its
        // caller.
        await Task.Delay(100);
        InputImage.SetActionName(inputKey);
        PopupObject.SetActive(false);
    }

    private void OnDestroy()
    {
        Button.onClick.RemoveListener(Activate);
    }

    public void Activate()
    {
        if (CanUse && isActiveAndEnabled && !IsDisabled)
        {
            Cooldown = Player.ActivateAbility(Name);
            CurrentAmount = 0f;
            Icon.fillAmount = 0f;
            Unselect();
        }
    }

    private void Update()
    {
        if (!CanUse)
        {
            // Adds deltaTime / Cooldown per frame, so a 10 s cooldown fills after 10 s. Progress
            // keeps counting while the icon is held at zero below.
            CurrentAmount = Mathf.Clamp01(CurrentAmount + (UnityEngine.Time.deltaTime / Cooldown));
            if (Spider.IsPlayerAttached == false || IsDisabled)
            {
                Icon.fillAmount = 0;
                return;
            }

            Icon.fillAmount = CurrentAmount;
            // True only on the frame the fill reaches 1, so the effect plays once per refill.
            if (CanUse)
            {
                AnimatorFx.SetTrigger("OnStart");
                AdvancedAudioManager.Play(CooldownedSound);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Select();
    }

    public void Select()
    {
        PopupObject.SetActive(true);
        // Restarting the timer gives each hover a full TooltipTimer before the popup hides, even
        // if the pointer stays.
        StopAllCoroutines();
        StartCoroutine(StartTooltipTimer());
    }

    public void Unselect()
    {
        PopupObject.SetActive(false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Unselect();
    }

    private System.Collections.IEnumerator StartTooltipTimer()
    {
        yield return new WaitForSeconds(TooltipTimer);
        Unselect();
    }
}
