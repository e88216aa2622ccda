/*
 * Shop UI entry for one relic: shows its price and the panel that fits its state (hidden, not
 * bought, a tier in progress, fully bought) and forwards buy clicks to the callback given in Init.
 * The callback decides whether the purchase succeeds and, on success, raises the element's tier,
 * after which CheckBought redraws. Drawing runs in two stages: OnChangeBoughtState resets the
 * panels at once and sets the final ones after a short delay, while CheckBought's price and button
 * updates run in between.
 */
using System;
using System.Threading.Tasks;
using Balance;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopRelicBehaviour : MonoBehaviour
{
    [SerializeField]
    private ShopRelicElement Description;
    [SerializeField]
    private GameObject       SecretPanel;
    [SerializeField]
    private GameObject       BoughtPanel;
    [SerializeField]
    private GameObject       NonBoughtPanel;
    [SerializeField]
    private GameObject[]     TiersPanels;
    [SerializeField]
    private GameObject       PricePanel;
    [SerializeField]
    private Graphic          PopupGraphic;
    [SerializeField]
    private TMP_Text         PriceText;
    [SerializeField]
    private Button           BuyButton;
    [SerializeField]
    private ShopAbilityDescriptionPopup Popup;

    private Func<ShopAbilityRelic, ShopRelicElement, bool> OnBuy;
    private bool                                           IsActive;
    /// <summary>
    /// Locked means nothing is bought yet and the popup reports the next tier as locked; it shows
    /// the secret panel.
    /// </summary>
    private bool                                           IsLocked => !Description.CurrentAbility && Description.NextAbility && Popup.NextAbilityLocked;
    public string                                          Guid        => !Description ? string.Empty : Description.Id;
    public int                                             Tier
    {
        get => Description.CurrentTier;
        set => Description.CurrentTier = value;
    }
    /// <summary>
    /// Bought means no further tier remains.
    /// </summary>
    public bool IsBought                     => Description && !Description.NextAbility;


    public void Init(Func<ShopAbilityRelic, ShopRelicElement, bool> onBuyCallback)
    {
        OnBuy = onBuyCallback;
        CheckBought();
    }

    private void Awake()
    {
        // Keeps the element asset, and the runtime tier stored on it, from being unloaded as
        // unused.
        Description.hideFlags = HideFlags.DontUnloadUnusedAsset;
        BuyButton.onClick.AddListener(Buy);
        IsActive = true;
        for (var i = 0; i < TiersPanels.Length; i++)
        {
            TiersPanels[i].SetActive(false);
        }
    }

    private void OnDestroy()
    {
        BuyButton.onClick.RemoveListener(Buy);
        OnBuy    = null;
        IsActive = false;
    }

    private void Buy()
    {
        // Init must have run before a click gets past these checks, since Buy invokes OnBuy.
        if (IsBought || Popup.NextAbilityLocked)
        {
            return;
        }

        if (!Description.NextAbility.IsEnable)
        {
            return;
        }

        if (OnBuy.Invoke(Description.NextAbility, Description))
        {
            CheckBought();
        }
    }

    private void CheckBought()
    {
        OnChangeBoughtState();
        if (!IsBought)
        {
            PriceText.text = Description.NextAbility.Cost.ToString();
            if (!Description.NextAbility.IsEnable)
            {
                // A next tier that is not enabled cannot be bought, so its button and price are
                // hidden.
                BuyButton.gameObject.SetActive(false);
                PricePanel.SetActive(false);
            }
        }

        Popup.Rework();
    }

    private async void OnChangeBoughtState()
    {
        for (var i = 0; i < TiersPanels.Length; i++)
        {
            TiersPanels[i].SetActive(false);
        }

        NonBoughtPanel.SetActive(false);
        BoughtPanel.SetActive(false);
        BuyButton.gameObject.SetActive(true);
        SecretPanel.SetActive(IsLocked);
        PopupGraphic.enabled = false;
        await Task.Delay(50);
        // The object may have been destroyed during the delay; OnDestroy clears IsActive so the
        // continuation stops here.
        if (!IsActive)
        {
            return;
        }

        if (Description.NextAbility && Popup.NextAbilityLocked)
        {
            PricePanel.SetActive(false);
            BuyButton.gameObject.SetActive(false);
        }

        if (Description.CurrentAbility && Description.NextAbility)
        {
            // Partly bought: tier 1 shows the first tier panel, index 0.
            TiersPanels[Description.CurrentTier - 1].SetActive(true);
        }
        else if (!Description.CurrentAbility && !IsLocked)
        {
            NonBoughtPanel.SetActive(true);
        }
        else if (Description.CurrentAbility && !Description.NextAbility)
        {
            PricePanel.SetActive(false);
            BuyButton.gameObject.SetActive(false);
            BoughtPanel.SetActive(true);
        }
        PopupGraphic.enabled = true;
    }
}
