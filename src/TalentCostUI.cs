/*
 * Shows a talent's price in the resource slots, colours the amounts by whether the injected wallet
 * holds enough of each, and deducts the price on Pay. Init must run before UpdateAvalability,
 * CanBuyTalent or Pay. The panel starts hidden, Init shows it, and Pay hides it again.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class TalentCostUI : MonoBehaviour {
    [SerializeField] private Color AvailableColor;
    [SerializeField] private Color UnavailableColor;

    [SerializeField] private List<PlayerWalletResourceUI> WalletResources;

    [Inject] private PlayerWalletEntity Wallet;

    private List<WalletData> CostData;
    private TalentDescription Talent;
    private const string EmptyString = "";

    #region UnityMethods

    private void Awake() {
        gameObject.SetActive(false);
    }

    #endregion

    #region PublicMethods

    public void Init(TalentDescription talent) {
        // A null or destroyed talent fails this Unity object test and leaves the previous state
        // untouched.
        if (!talent)
            return;

        Talent = talent;

        gameObject.SetActive(true);

        CostData = new List<WalletData>(talent.Cost.Count);
        // When there are more costs than slots, the panel is shown with CostData left empty, so
        // colouring then does nothing.
        if (talent.Cost.Count > WalletResources.Count) {
            Log.e("Talent cost - require resources more than 4");
            return;
        }

        // idx advances with i, so cost n goes into slot n, and the slots after the last cost are
        // hidden below.
        int idx = 0;
        for (int i = 0; i < talent.Cost.Count; i++) {
            WalletData data = new WalletData {
                Resource = talent.Cost[i].Resource,
                ResourceUI = WalletResources[idx++]
            };
            data.ResourceUI.SetIcon(talent.Cost[i].Resource.WalletResourceSprite);
            data.ResourceUI.UpdateAmount(talent.Cost[i].Value);

            CostData.Add(data);
        }

        // DisableRest
        for (int i = idx; i < WalletResources.Count; i++) {
            WalletResources[i].gameObject.SetActive(false);
        }

        UpdateAvalability();
    }

    /// <summary>
    /// Passing false forces the unavailable colour, whatever the wallet holds.
    /// </summary>
    public void UpdateAvalability(bool additionCondition = true) {
        if (!Talent)
            return;

        var color = additionCondition && CanBuyTalent() ? AvailableColor : UnavailableColor;
        for (var i = 0; i < CostData.Count; i++) {
            CostData[i].ResourceUI.AmountText.color = color;
        }
    }

    /// <summary>
    /// True only when every cost entry is covered by the wallet amount under its ResourceTag. A
    /// talent with no costs counts as affordable.
    /// </summary>
    public bool CanBuyTalent() {
        var canBuy = true;
        for (var i = 0; i < Talent.Cost.Count; i++) {
            canBuy &= Talent.Cost[i].Value <= Wallet[Talent.Cost[i].Resource.ResourceTag];
        }

        return canBuy;
    }

    /// <summary>
    /// With the free-for-sale cheat on, nothing is deducted but the panel still hides. Pay does not
    /// call CanBuyTalent itself.
    /// </summary>
    public void Pay() {
        if (!ShortAccess.Cheats.CheatFreeForSale) {
            for (int i = 0; i < Talent.Cost.Count; i++) {
                Wallet[Talent.Cost[i].Resource.ResourceTag] -= Talent.Cost[i].Value;
            }
        }

        gameObject.SetActive(false);
    }

    #endregion
}
