/*
 * Shows the scanner result. Each quantity is stored only as label text with the QuantityText
 * prefix and is parsed back when read. A negative quantity hides its panel, and the resource
 * sequence is shown through a fixed pool of images.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScannerResultView : MonoBehaviour
{
    [SerializeField] private LocalizedTextMeshProUGUI LocalizedText;
    [SerializeField] private TMP_Text AnomalyCountText;
    [SerializeField] private TMP_Text ResourcesCountText;
    [SerializeField] private Image[] ResourcesImagesPool;

    [Space][SerializeField] GameObject AnomalyPanel;
    [SerializeField] GameObject ResourcesPanel;
    
    [SerializeField] private string QuantityText = "x ";
    public int AnomalyQuantity
    {
        // Strips QuantityText from the label and parses the rest, so "x 3" reads as 3; the value
        // is the last non-negative one written.
        get => ParseQuantity(AnomalyCountText);
        set => SetQuantityText(AnomalyCountText, AnomalyPanel, value);
    }

    public int ResourcesQuantity
    {
        get => ParseQuantity(ResourcesCountText);
        set => SetQuantityText(ResourcesCountText, ResourcesPanel, value);
    }
    
    public string SizeTermId
    {
        get => LocalizedText.Id;
        set => LocalizedText.SetId(value);
    }

    public IEnumerable<DraggingResourceDescription> Resources
    {
        set
        {
            // Images are filled in sequence order from the start of the pool and the rest are
            // hidden. The pool must be at least as long as the sequence, or indexing goes out of
            // range.
            int i = 0;
            if (value != null)
            {
                foreach (var item in value)
                {
                    ResourcesImagesPool[i].gameObject.SetActive(true);
                    ResourcesImagesPool[i].sprite = item.WalletResourceSprite;
                    i++;
                }
            }
            while (i < ResourcesImagesPool.Length)
            {
                ResourcesImagesPool[i].gameObject.SetActive(false);
                i++;
            }
        }
    }

    private int ParseQuantity(TMP_Text text)
        => int.Parse(text.text.Replace(QuantityText, string.Empty));

    private void SetQuantityText(TMP_Text text, GameObject panel, int count)
    {
        // A negative count hides the panel and leaves the old text in place; Activate passes -1
        // for a section above the current tier.
        if(count < 0)
        {
            panel.SetActive(false);
            return;
        }
        panel.SetActive(true);
        text.text = QuantityText + count;
    }
}
