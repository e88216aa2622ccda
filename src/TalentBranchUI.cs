/*
 * Builds one talent branch as rows of tier objects. Init places each talent in the tier given by
 * its 1-based Position.y and in column Position.x, skipping secret talents the injector has no
 * scheme for, and draws paths to the talents it unlocks. Tiers are created on demand through the
 * injected factory, and this class never removes them. Init subscribes UpdateBranch to the
 * injector's OnTalentBought, so a purchase refreshes the talents it unlocks; CleanUp removes that
 * subscription. The prev and next buttons only raise OnSwitchTabClick with -1 or +1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class TalentBranchUI : MonoBehaviour {
    [SerializeField] private TalentTierUI TalentTierPrefab;
    [SerializeField] private Transform TierParent;
    [SerializeField] private int TiersCapacity = 8;

    /// <summary>
    /// Starts with an empty handler, so SwitchTab can invoke it without a null check.
    /// </summary>
    public event Action<int> OnSwitchTabClick = a => { };

    [SerializeField] private Image Icon;
    [SerializeField] private LocalizedTextMeshProUGUI Name;
    [SerializeField] private Button PrevButton;
    [SerializeField] private Button NextButton;

    [Inject] private InjectedCreatingPrefabsFactory Factory;

    private List<TalentTierUI> Tiers;
    private List<TalentData> TalentsData;

    private TalentInjector Injector;

    #region UnityMethods

    private void Awake() {
        Tiers = new List<TalentTierUI>();
        // Both tab buttons stay hidden until UpdateTabTip shows them.
        UpdateTabTip(false, false);

        NextButton.onClick.AddListener(() => { SwitchTab(1); });
        PrevButton.onClick.AddListener(() => { SwitchTab(-1); });
    }

    #endregion

    #region PublicMethods

    public void CleanUp() {
        if (Injector != null) {
            Injector.OnTalentBought -= UpdateBranch;
        }
    }

    public void Init(BranchDescription description, TalentInjector injector, Action<TalentIconUI> onTalentSelectedCallback) {
        TalentsData = description.Talents;
        Injector = injector;

        List<TalentDescription> t = new List<TalentDescription>();
        Icon.sprite = description.BranchIcon;
        Name.SetId(description.BranchName.Term);

        // In demo builds, placeholder tiers are created first, and real talents are then placed
        // into those same tiers.
        if (ShortAccess.Version.IsDemo) {
            CreateTiersDemo(onTalentSelectedCallback);
        }

        for (var i = 0; i < TalentsData.Count; i++) {
            if (TalentsData[i].Talent.IsSecret && !Injector.HasSchemeForTalent(TalentsData[i].Talent)) {
                continue;
            }

            // Position.y is 1-based, so y = 1 goes to Tiers[0]. Tiers are added until the index
            // exists, so y = 3 on an empty list creates three tiers.
            var depth = TalentsData[i].Position.y - 1;
            while (Tiers.Count <= depth) {
                Tiers.Add(Factory.Instantiate(TalentTierPrefab, TierParent));
            }

            // Bought talents are collected so their unlocks can be refreshed once the subscription
            // is in place.
            var isAlreadyBought = injector.IsTalentBought(TalentsData[i].Talent);
            if (isAlreadyBought) {
                t.Add(TalentsData[i].Talent);
            }

            Tiers[depth].SetTalent(TalentsData[i].Talent, TalentsData[i].Position.x, isAlreadyBought, onTalentSelectedCallback);
            ShowPathes(i, depth);
        }

        // Updating all talents with it necessarily
        Injector.OnTalentBought += UpdateBranch;

        // Replays each already-bought talent through UpdateBranch, so the talents it unlocks show
        // their current availability.
        for (var i = 0; i < t.Count; i++) {
            UpdateBranch(t[i]);
        }
    }

    public void EnableTiers(bool value) {
        foreach (var tier in Tiers) {
            tier.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Adds tiers while Count &lt;= TiersCapacity, so from an empty list the default of 8 yields 9
    /// tiers. Each tier gets three empty slots in columns 1 to 3, is linked column by column from
    /// the tier above, and is then marked unavailable.
    /// </summary>
    private void CreateTiersDemo(Action<TalentIconUI> onTalentSelectedCallback) {
        while (Tiers.Count <= TiersCapacity) {
            Tiers.Add(Factory.Instantiate(TalentTierPrefab, TierParent));

            for (var i = 1; i <= 3; i++) {
                Tiers[Tiers.Count - 1].SetTalent(null, i, false, onTalentSelectedCallback);

                // Show pathes
                if (Tiers.Count <= 1) {
                    continue;
                }

                // Links column i of the previous tier to column i of the new one.
                Tiers[Tiers.Count - 2].ShowPath(new Vector2Int(i, Tiers.Count - 2), new Vector2Int(i, Tiers.Count - 1));
            }

            // Disable all
            Tiers[Tiers.Count - 1].DisabledUpdateAvailability();
        }
    }

    #endregion

    #region PrivateMethods

    /// <summary>
    /// For each talent that TalentsData[index] unlocks, finds that talent's first entry and has the
    /// source tier draw a path between the two positions. An unlocked secret talent without a
    /// scheme gets no path.
    /// </summary>
    private void ShowPathes(int index, int depth) {
        for (var (j, m) = (0, TalentsData[index].Unlocks.Count); j < m; j++) {
            for (var (i, k) = (0, TalentsData.Count); i < k; i++) {
                if (TalentsData[i].Talent != TalentsData[index].Unlocks[j]) {
                    continue;
                }

                if (TalentsData[i].Talent.IsSecret && !Injector.HasSchemeForTalent(TalentsData[i].Talent)) {
                    continue;
                }

                Tiers[depth].ShowPath(TalentsData[index].Position, TalentsData[i].Position);
                break;
            }
        }
    }

    /// <summary>
    /// Offers every talent to every tier, so TalentsData.Count × Tiers.Count calls are made.
    /// </summary>
    public void UpdateBranchIcons() {
        for (var (i, k) = (0, TalentsData.Count); i < k; i++) {
            for (var (j, m) = (0, Tiers.Count); j < m; j++) {
                Tiers[j].TryUpdateAvailability(TalentsData[i].Talent);
            }
        }
    }

    /// <summary>
    /// Refreshes only the talents that the given talent unlocks, offering each one to all tiers. A
    /// talent not in this branch changes nothing, and only its first entry is used.
    /// </summary>
    public void UpdateBranch(TalentDescription talent) {
        for (var i = 0; i < TalentsData.Count; i++) {
            if (TalentsData[i].Talent != talent) {
                continue;
            }

            for (var (j, m) = (0, TalentsData[i].Unlocks.Count); j < m; j++) {
                for (var (k, n) = (0, Tiers.Count); k < n; k++) {
                    Tiers[k].TryUpdateAvailability(TalentsData[i].Unlocks[j]);
                }
            }

            break;
        }
    }

    public void UpdateTabTip(bool prevTipState, bool nextTipState) {
        PrevButton.gameObject.SetActive(prevTipState);
        NextButton.gameObject.SetActive(nextTipState);
    }

    public bool HasTalent(TalentIconUI talentIcon) {
        for (var i = 0; i < Tiers.Count; i++) {
            if (Tiers[i].HasTalentIcon(talentIcon)) {
                return true;
            }
        }

        return false;
    }

    private void SwitchTab(int direction) {
        OnSwitchTabClick(direction);
    }

    #endregion
}
