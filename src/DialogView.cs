/*
 * Sets the localized text id, then after 50 ms forces a layout rebuild of the text's parent rect.
 * Callers continue at once because the method is async void.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class DialogView : MonoBehaviour
{
	[SerializeField] private LocalizedTextMeshProUGUI TextView;

	public async void SetText(string term)
	{
		TextView.SetId(term);
		
		await Task.Delay(50);
		
		LayoutRebuilder.ForceRebuildLayoutImmediate(TextView.transform.parent as RectTransform);
	}
}
