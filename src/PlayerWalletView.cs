/*
 * Binds wallet totals to the configured rows. On Start it subscribes to total changes and sets
 * each row's icon, which also hides the row until a value arrives. Each change goes to the first
 * row whose resource tag matches, and tags with no row are ignored. In the editor or with cheats
 * enabled, F11 adds 200 to every configured resource.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

[Serializable]
public class WalletData
{
    public DraggingResourceDescription Resource;
    public PlayerWalletResourceUI ResourceUI;
}

public class PlayerWalletView : TalentUI
{
    [SerializeField]
    private List<WalletData> ValuesTexts = new List<WalletData>();
    [Inject]
    private PlayerWalletEntity PlayerWallet;

    private void Start()
    {
        PlayerWallet.OnResourceChanged += Render;

        for (int i = 0; i < ValuesTexts.Count; i++)
        {
            ValuesTexts[i].ResourceUI.SetIcon(ValuesTexts[i].Resource.WalletResourceSprite);
        }
    }

    private void Render(ResourceTag resource, int value)
    {
        for (int i = 0; i < ValuesTexts.Count; i++)
        {
            if (ValuesTexts[i].Resource.ResourceTag == resource)
            {
                ValuesTexts[i].ResourceUI.UpdateAmount(value);
                break;
            }
        }
    }

    protected override void OnSetDescription(TalentDescription talent)
    {
        // Any talent description activates this view; the argument is not read.
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (Application.isEditor || ShortAccess.Build.CheatsEnable)
        {
            if (Input.GetKeyDown(KeyCode.F11))
            {
                for (int i = 0; i < ValuesTexts.Count; i++)
                {
                    // Goes through the indexer, so each increase also refreshes its row through
                    // Render.
                    PlayerWallet[ValuesTexts[i].Resource.ResourceTag] += 200;
                }
            }
        }
    }
}
