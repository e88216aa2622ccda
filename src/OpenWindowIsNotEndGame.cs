/*
 * When the base view reports its key press, opens the configured window only while the spider's
 * health is alive, passing IsNeedCloseWindow to the window aggregator.
 */
using UnityEngine;
using Windows.Components;
using Windows.Core;
using Zenject;
using UnityEngine.Serialization;

public class OpenWindowIsNotEndGame : AbstractKeyCodeView
{
    [FormerlySerializedAs("Window")]
    [SerializeField]
    private WindowAsset WindowAsset;
    [SerializeField]
    private bool IsNeedCloseWindow;

    [Inject]
    private SpiderEntity Spider;

    protected override void OnGetKeyDown()
    {
        if (Spider.Health.IsAlive)
        {
            WindowsAggregator.SetWindow(WindowAsset.ID, IsNeedCloseWindow); 
        }
    }
}
