/*
 * Shows dash progress by resizing a sprite's width whenever the dash entity reports progress;
 * OnDestroy detaches the handler.
 */
using System;
using UnityEngine;


public class HeroDashUI : MonoBehaviour
{
  [SerializeField] private GameObject Panel;
  [SerializeField] private SpriteRenderer ProgresBar;
  [SerializeField] private Vector2 ProgresValue = new Vector2(0, 0.9f);

  private HeroDashEntity HeroDash;


  public void Init(HeroDashEntity heroDash)
  {
    HeroDash = heroDash;
    HeroDash.OnUpdateProgress += UpdateProgress;

    Panel.SetActive(true);
    UpdateProgress(HeroDash.Progress);
  }

  private void OnDestroy()
  {
    if (HeroDash != null)
      HeroDash.OnUpdateProgress -= UpdateProgress;
  }

  private void UpdateProgress(float progress)
  {
    Vector2 size = ProgresBar.size;
    float totalProgres = ProgresValue.y - ProgresValue.x;
    // Maps progress 0..1 onto ProgresValue.x..y: with the default 0 to 0.9, progress 0.5 gives a
    // width of 0.45.
    size.x = ProgresValue.x + totalProgres * progress;
    ProgresBar.size = size;
  }
}
