/*
 * Builds the talent tree window from TalentInjector's branches each time it is enabled, and tears
 * it down on disable, wiring tab input and wallet changes while it is open. Branches sit side by
 * side in ContentParent with three columns in view, and switching tabs slides the content by
 * TabWidth along an easing curve. The first click on an icon selects it, and a second click on the
 * same icon tries to buy it, playing a failure sound if that is refused. Tab switching is locked
 * briefly after creation and during a slide, and icons outside the visible columns ignore clicks.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using System.Threading.Tasks;

using UnityEngine;

using UnityEngine.UI;

using Zenject;



public class TalentWindow : MonoBehaviour

{

    /// <summary>

    /// 3 - is fixed value cause with this amount if branches we can do something like this - [<>-]

    /// </summary>

    private const int BranchesCollumnMax = 3;



    [SerializeField] private float TabChangeTime = 1;

    [SerializeField] private float TabWidth = 420;

    [SerializeField] private RectTransform ContentParent;

    [SerializeField] private TalentBranchUI BranchPrefab;

    [SerializeField] private TalentDescriptionUI DescriptionUI;

    [SerializeField] private AnimationCurve TabChangeCurve;

    [Header("Sounds")]

    [SerializeField] private AudioClipContext SwitchTabSound;

    [SerializeField] private AudioClipContext BuySound;



    [Inject] private PlayerWalletEntity PlayerWallet;

    [Inject] private TalentInjector Injector;

    [Inject] private InjectedCreatingPrefabsFactory Factory;

    [Inject] private INavigationInput NavigationInput;



    protected GamepadSelectableGroup gamepadSelectableGroup;

    private List<TalentBranchUI> Branches = new List<TalentBranchUI>();

    private TalentIconUI SelectedTalentIcon;



    /// <summary>
    /// The 0-based index of the middle visible branch; at 1 the view covers branches 0 to 2, and
    /// ChangeTab keeps it within 1 to Branches.Count - 2.
    /// </summary>
    private int CurrentTab = 1;

    private bool IsTabSwitching;

    private bool CanSwitchTab;



    private void Awake()

    {

        gamepadSelectableGroup = GetComponent<GamepadSelectableGroup>();

    }



    /// <summary>
    /// Every opening of the window builds the tree again, as OnDisable tears it down.
    /// </summary>
    private void OnEnable()
    {
        Create();
    }

    public void Create()

    {

        // Switching stays locked until UnlockSwitching's delay ends.
        CanSwitchTab = false;



        CreateTalentTree();



        NavigationInput.OnTabNext += NextTab;

        NavigationInput.OnTabPrev += PrevTab;



        PlayerWallet.OnResourceChanged += WalletChanged;



        gamepadSelectableGroup.SetSelectedGroup();

    }



    private void OnDisable()

    {

        CanSwitchTab = false;



        DeselectIcon();



        for (int i = 0; i < Branches.Count; i++)

        {

            Branches[i].CleanUp();

            // Each branch is cleaned up, unhooked and destroyed, so the next OnEnable builds a
            // fresh tree.
            Branches[i].OnSwitchTabClick -= ChangeTab;

            Destroy(Branches[i].gameObject);

        }

        Branches.Clear();

        NavigationInput.OnTabNext -= NextTab;

        NavigationInput.OnTabPrev -= PrevTab;



        PlayerWallet.OnResourceChanged -= WalletChanged;

    }



    private void CreateTalentTree()

    {

        // creating branches

        for (int i = 0; i < Injector.Branches.Count; i++)

        {

            var branch = CreateBranch(Injector.Branches[i]);

            Branches.Add(branch);

        }



        // activate tooltips for first and second branch to move

        UpdateTabButtonTips();

        UnlockSwitching();

    }



    private async void UnlockSwitching()

    {

        // Tab changes are allowed only after 300 ms, and then any z offset on the content is
        // cleared.
        await Task.Delay(300);



        CanSwitchTab = true;

        NullifyContentPosition();

    }



    private void Update()

    {

        // A negative local z on the content is reset to zero every frame.
        if(ContentParent.localPosition.z < 0)

        {

            NullifyContentPosition();

        }

    }



    private void NullifyContentPosition()

    {

        var pos = ContentParent.localPosition;

        pos.z = 0;

        ContentParent.localPosition = pos;

    }



    private void WalletChanged(ResourceTag tag, int value)

    {

        // Any wallet change refreshes the icons of every branch.
        for (int i = 0; i < Branches.Count; i++)

        {

            Branches[i].UpdateBranchIcons();

        }

    }



    private TalentBranchUI CreateBranch(BranchDescription branch)

    {

        var branchUI =

            Factory.Instantiate<TalentBranchUI>(BranchPrefab, ContentParent);

        branchUI.Init(branch, Injector, OnTalentSelected);

        branchUI.OnSwitchTabClick += ChangeTab;



        return branchUI;

    }



    private void OnTalentSelected(TalentIconUI talentIcon)

    {

        // Clicks during a slide, or on icons outside the three visible branches, are ignored.
        if (IsTabSwitching || IsTalentOutOfView(talentIcon)) return;



        if (SelectedTalentIcon && SelectedTalentIcon != talentIcon)

            SelectedTalentIcon.Deselect();

        // A second click on the selected icon is a purchase attempt; the description is updated in
        // both cases.
        if (SelectedTalentIcon == talentIcon)

        {

            if (!TryToBuyTalent())

                AdvancedAudioManager.PlayButtonUI(false);

        }

        else

        {

            talentIcon.Select();

            AdvancedAudioManager.PlayButtonUI(true);

        }

        SelectedTalentIcon = talentIcon;

        DescriptionUI.UpdateText(talentIcon.Talent);

    }



    private bool IsTalentOutOfView(TalentIconUI talentIcon)

    {

        for (int i = 0; i < Branches.Count; i++)

        {

            // Branch i is out of view when it is more than one away from CurrentTab, e.g. with
            // CurrentTab 2 only branches 1 to 3 accept clicks.
            if (i + 1 < CurrentTab || CurrentTab < i - 1)

                if (Branches[i].HasTalent(talentIcon))

                    return true;

        }



        return false;

    }



    private bool TryToBuyTalent()

    {

        // A purchase needs a selected icon with a talent, no slide in progress, no earlier
        // purchase, availability in the injector and a passing CanPurchase.
        if (!SelectedTalentIcon ||

            !SelectedTalentIcon.Talent ||

            IsTabSwitching ||

            SelectedTalentIcon.IsBought ||

            !Injector.IsTalentAvailable(SelectedTalentIcon.Talent) ||

            !SelectedTalentIcon.CanPurchase()) return false;



        AdvancedAudioManager.Play(BuySound);

        SelectedTalentIcon.Buy();

        // The icon pays and shows the bought state before the injector records the talent.
        Injector.SetTalent(SelectedTalentIcon.Talent);



        Log.i($"Talent {SelectedTalentIcon.Talent.name} bought");



        return true;

    }



    private void NextTab()

    {

        ChangeTab(1);

    }



    private void PrevTab()

    {

        ChangeTab(-1);

    }



    private async void ChangeTab(int direction)

    {

        // With three or fewer branches everything fits in view, so the tab never changes.
        if (!CanSwitchTab

            || IsTabSwitching || Branches.Count <= BranchesCollumnMax)

            return;



        // The clamp keeps three columns filled, e.g. with 5 branches CurrentTab stays within 1 to
        // 3.
        var newTabIndex = Mathf.Clamp(CurrentTab + direction,

                        1, Branches.Count - TalentWindow.BranchesCollumnMax + 1);

        if (CurrentTab != newTabIndex)

        {

            HideTabButtonTips();

            AdvancedAudioManager.Play(SwitchTabSound);



            // cannot select another object while context is switching

            gamepadSelectableGroup.IgnoreNewSelections = true;



            // show tiers after side has been passed

            foreach (var item in Branches)

            {

                // All tiers are shown for the slide; UpdateTabButtonTips hides the off-screen ones
                // again afterwards.
                item.EnableTiers(true);

            }



            await TabSwitchinProcess(direction);



            // change tab index

            CurrentTab = newTabIndex;



            if (Branches.Count > 0)

            {

                // enable buttons if there is more branches

                UpdateTabButtonTips();

            }

        }

    }



    private async Task TabSwitchinProcess(int direction)

    {

        IsTabSwitching = true;



        var contextStartPosition = ContentParent.anchoredPosition.x;

        // The content moves left by TabWidth for each step forward, e.g. from 0 to -420 for
        // direction 1 with the default width.
        var contextFinishPosition = contextStartPosition - TabWidth * direction;



        var position = ContentParent.anchoredPosition;

        if (TabChangeTime > 0)

        {

            // i runs from 0 to 1 over TabChangeTime seconds of unscaled time, so the slide is
            // unaffected by Time.timeScale.
            for (var i = 0f; i < 1; i += 1 / TabChangeTime * Time.unscaledDeltaTime)

            {

                position.x = Mathf.Lerp(contextStartPosition, contextFinishPosition, TabChangeCurve.Evaluate(i));

                ContentParent.anchoredPosition = position;



                await Task.Yield();

            }

        }



        // Snapping to the exact end removes any shortfall from the last step, and also handles a
        // TabChangeTime of zero or less.
        position.x = contextFinishPosition;

        ContentParent.anchoredPosition = position;

        IsTabSwitching = false;

    }



    private void DeselectIcon()

    {

        if (SelectedTalentIcon)

        {

            SelectedTalentIcon.Deselect();

            DescriptionUI.SetActive(false);

            SelectedTalentIcon = null;

        }

    }



    private void HideTabButtonTips()

    {

        for (int i = 0; i < Branches.Count; i++)

        {

            Branches[i].UpdateTabTip(false, false);

        }

    }



    private void UpdateTabButtonTips()

    {

        HideTabButtonTips();



        // Tip flags go on the neighbours of the middle branch: the right one while CurrentTab can
        // still grow, and the left one while CurrentTab is above 1.
        if (CurrentTab < Branches.Count - BranchesCollumnMax + 1)

            Branches[CurrentTab + 1].UpdateTabTip(false, true);

        if (CurrentTab > BranchesCollumnMax - 2)

            Branches[CurrentTab - 1].UpdateTabTip(true, false);

        for (int i = 0; i < Branches.Count; i++)

        {

            // Tiers are hidden for branches outside the three visible columns.
            if (i <  CurrentTab - 1 || i >  CurrentTab + 1)

                Branches[i].EnableTiers(false);

        }



        // Gamepad selection, blocked by ChangeTab during the slide, is allowed again.
        gamepadSelectableGroup.IgnoreNewSelections = false;

    }

}
