using TMPro;
using UnityEngine;

/// <summary>
/// One "parameter: value" row of the shop ability popup. The parameter name is the localization
/// term named after the tag asset.
/// </summary>
public class ParamView : MonoBehaviour
{
    [SerializeField]
    private LocalizedTextMeshProUGUI Name;
    [SerializeField]
    private TextMeshProUGUI Value;

    public void Set(TalentParameterTag tag, float value)
    {
        Name.SetId(tag.name);
        Value.text = value.ToString("0.##");
    }
}
