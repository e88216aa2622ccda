/*
 * Tuning values for the wallet view and the pickup popups: the canvas and popup prefab, the delay
 * between popups (longer when a title shows), and the popups' rise speed and duration.
 */
using Balance;
using UnityEngine;

public class PlayerWalletDescription : BalanceObject
{
    public PlayerWalletView View;

    [Header("BeautyPickup")]
    public Canvas PopupCanvas;
    public BeautyPickupUI BeautyPickup;
    public float PopupCooldown = 0.5f;
    public float PopupCooldownWithTitle = 1f;
    public float PopupFlySpeed = 2f;
    public float PopupFlyTime = 1.2f;
}
