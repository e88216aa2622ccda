/*
 * One wallet row with an icon and an amount. The row is hidden when its icon is set and shown the
 * first time an amount arrives, so resources never collected stay invisible.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerWalletResourceUI : MonoBehaviour
{
    [SerializeField]
    private Image Icon;
    [SerializeField]
    private TextMeshProUGUI Amount;

    public TextMeshProUGUI AmountText => Amount;

    public void SetIcon(Sprite icon)
    {
        gameObject.SetActive(false);
        Icon.sprite = icon;
    }

    public void UpdateAmount(int value)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        Amount.text = value.ToString();
    }
}
