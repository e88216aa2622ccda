/*
 * On click, opens the URL stored as the localized translation of RegionUrlKey, so each language
 * can point to a different address.
 */
using UnityEngine;
using TMPro;
using Windows.Components;

public class RegionApplicationUrlButton : AbstractButtonView
{
    [SerializeField] LocalizedString RegionUrlKey;

    protected override void OnButtonClickInternal()
    {
        Application.OpenURL(Localization.GetTranslation(RegionUrlKey.Term));
    }
}
