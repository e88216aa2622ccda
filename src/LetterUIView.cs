using UnityEngine;
using Zenject;

/// <summary>
/// Shows the text of a letter by its note key. While shown, the next interact or quit press closes
/// it again.
/// </summary>
public class LetterUIView : MonoBehaviour
{
    [SerializeField] private LocalizedTextMeshProUGUI TextView;

    [Inject] private PlayerInputSystemHandler Input;

    public void Init(string noteKey)
    {
        TextView.SetId(noteKey);
    }

    private void OnEnable()
    {
        Input.OnInteract += Close;
        Input.OnQuitInteraction += Close;
    }

    private void OnDisable()
    {
        Input.OnInteract -= Close;
        Input.OnQuitInteraction -= Close;
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }
}
