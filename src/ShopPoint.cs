/*
 * Opens the shop window when the player interacts and closes it when interaction ends. On close it
 * runs the callback given to the latest OnInteract, but only if the closed window is this shop's.
 */
using System;
using Windows;
using UnityEngine;
using Windows.Core;

public class ShopPoint : MonoBehaviour
{
    [SerializeField] private WindowAsset ShopWindowId;
    private bool IsPlayerInZone;

    public string WindowId => ShopWindowId.ID;
    private Action OnCloseShop;

    public void OnInteract(Action onCloseShop = null)
    {
        OnCloseShop = onCloseShop;
        WindowsAggregator.SetWindow(ShopWindowId.ID);
        // Removing the handler before adding it keeps a single subscription across repeated
        // interactions.
        WindowsAggregator.OnCloseWindow -= OnShopClosed;
        WindowsAggregator.OnCloseWindow += OnShopClosed;
    }

    private void OnShopClosed(string windowId)
    {
        if(ShopWindowId.ID == windowId)
            OnCloseShop?.Invoke();
    }

    public void OnQuitInteract()
    {
        WindowsAggregator.CloseWindow(ShopWindowId.ID);
    }
}
