/*
 * Drives one slot of the talent tree. The slot stays hidden and disabled until SetTalent assigns a
 * talent, or none, which shows the lock icon. After that it tracks availability, selection, cost
 * display and purchase. Availability combines a caller flag with TalentInjector's check and sets
 * the outline color. Buy pays through the cost widget and marks the slot bought; consumable
 * talents become buyable again after a short delay. Clicks are reported back through the callback
 * given to SetTalent.
 */
using System;

using System.Collections.Generic;

using System.Threading.Tasks;

using UnityEngine;

using UnityEngine.UI;

using Zenject;



public class TalentIconUI : MonoBehaviour

{

    /// <summary>
    /// Vertical offset at which ShowPath switches from depth 1 to depth 2.
    /// </summary>
    private const int DoubledLenght = 2;

    

    public TalentDescription Talent { get; private set; }

    public bool IsBought { get; private set; }



    [SerializeField] private Image Background;

    [SerializeField] private Image Icon;

    [SerializeField] private Image Outline;

    [SerializeField] private Image IconOutline;

    [SerializeField] private Sprite LockTalent;



    [SerializeField] private TalentCostUI CostUI;



    [SerializeField] private Transform PathParent;

    [SerializeField] private GameObject BuyText;



    [Header("Sources")]

    [SerializeField] private Color AvailableColor;

    [SerializeField] private Color UnavailableColor;

    [SerializeField] private Sprite BoughtSprite;

    private Sprite DefaultSprite;



    [Header("Pathes")]

    [SerializeField] private List<TalentPathInfo> Paths;

    protected GamepadSelectable gamepadSelectable;



    [Inject] private TalentInjector Injector;

    [Inject] private SpiderEntity Spider;



    private bool IsAvailable;

    private Action<TalentIconUI> OnSelected;



    private string TalentName => Talent ? Talent.name : "DEMO TALENT";



    #region UnityMethods

    private void Awake()

    {

        Background.enabled = false;

        Icon.enabled = false;

        IconOutline.enabled = false;



        // The component stays disabled until SetTalent enables it.
        enabled = false;

        // The prefab's background is saved so that a consumable talent can return to it after
        // purchase.
        DefaultSprite = Background.sprite;



        gamepadSelectable = GetComponent<GamepadSelectable>();

    }

    #endregion



    public void SetTalent(TalentDescription talent, bool isBought, Action<TalentIconUI> onTalentSelectedCallback)

    {

        enabled = true;

        Talent = talent;

        OnSelected = onTalentSelectedCallback;



        Icon.sprite = talent ? talent.Icon : LockTalent;



        Background.enabled = true;

        Icon.enabled = true;

        IconOutline.enabled = true;



        CostUI.Init(talent);

        UpdateAvailability(true);

        gamepadSelectable.enabled = true;

        // setting purchased state if the talent is purchased already

        if (isBought) MarkAsBought();

    }



    public void UpdateAvailability(bool state)

    {

        // Unity's bool conversion on Talent makes an empty slot unavailable whatever state is
        // passed.
        IsAvailable = state && Talent && Injector.IsTalentAvailable(Talent);

        IconOutline.color = IsAvailable ? AvailableColor : UnavailableColor;

        UpdateCost(IsAvailable);

    }



    public void UpdateCost(bool additionalCondition)

    {

        // The cost widget is shown only for an assigned talent that has not been bought.
        CostUI.gameObject.SetActive(!IsBought && Talent);

        if (!IsBought)

            CostUI.UpdateAvalability(additionalCondition);

    }



    public void ShowPath(Vector2Int offsetPosition)

    {

        var index = offsetPosition.x;

        // Rows below two map to depth 1 and all others to depth 2, e.g. offset (1, 3) looks for
        // Index 1 with Depth 2.
        var depth = offsetPosition.y < DoubledLenght ? 1 : 2;



        for (int i = 0; i < Paths.Count; i++)

        {

            if (Paths[i].Index == index && Paths[i].Depth == depth)

            {

                Paths[i].View.gameObject.SetActive(true);

                return;

            }

        }



        // Reached when no entry matches both Index and Depth; for empty slots the log uses a
        // placeholder name.
        Log.e($"Can't show talent path for talent - {TalentName}" +

            $" - to - {depth}:{index} -");

    }



    public void Deselect()

    {

        Outline.gameObject.SetActive(false);

        BuyText.SetActive(false);

    }

    public void Select()

    {

        Outline.gameObject.SetActive(true);

        if (!IsBought && IsAvailable)

            BuyText.SetActive(true);

    }



    public bool CanPurchase()

    {

        // A talent flagged NotCanBuyIfSpiderHealthMax can be bought only while the spider's
        // current health is below its max.
        return CostUI.CanBuyTalent() && (!Talent.NotCanBuyIfSpiderHealthMax ||

            Spider.HealthInternal.Current < Spider.HealthInternal.Max);

    }



    public async void Buy()

    {

        CostUI.Pay();



        MarkAsBought();



        if (Talent.IsConsumable)

        {

            // A consumable shows the bought state for 350 ms, then resets to buyable; BuyText
            // comes back only if the icon is still selected.
            await Task.Delay(350);



            IsBought = false;

            if (Outline.gameObject.activeSelf)

                BuyText.SetActive(true);

            Background.sprite = DefaultSprite;

            UpdateAvailability(true);

        }

    }

    private void MarkAsBought()

    {

        Background.sprite = BoughtSprite;

        BuyText.SetActive(false);

        IsBought = true;



        // Runs after IsBought is set, so the refresh hides the cost widget.
        UpdateAvailability(true);

    }



    public void InvokeSelectEvent()

    {

        OnSelected?.Invoke(this);

    }



    /// <summary>
    /// Links a path image to the Index/Depth pair that ShowPath matches.
    /// </summary>
    [Serializable]

    private struct TalentPathInfo

    {

        public int Index;

        public int Depth;

        public Image View;

    }

}
