/*
 * Fades a CanvasGroup each time the object is enabled: alpha is first set to zero, then a
 * coroutine moves it from StartValue toward EndValue over about 1/Speed seconds.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class AlphaGroupAnimation : MonoBehaviour
{
    [SerializeField] private float StartValue;
    [SerializeField] private float EndValue;
    [SerializeField] private float Speed;

    private CanvasGroup Group;

    private void Awake()
    {
        Group = GetComponent<CanvasGroup>();
    }

    private void OnEnable()
    {
        Group.alpha = 0;
        StartCoroutine(AnimationCoroutine());
    }

    private IEnumerator AnimationCoroutine()
    {
        // t grows by deltaTime times Speed each frame, so Speed 2 gives a fade of about half a
        // second. The loop exits before t reaches 1, so the last alpha written is the one for the
        // final t below 1.
        for (float t = 0; t < 1; t += Time.deltaTime * Speed)
        {
            Group.alpha = Mathf.LerpUnclamped(StartValue, EndValue, t);
            yield return null;
        }
    }
}
