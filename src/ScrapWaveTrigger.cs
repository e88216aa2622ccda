/*
 * Runs a configured wave when the scrap provider reports the matching relic, then clears the
 * spider's death-screen flag and allows BossEndWaves to spawn. Start subscribes and creates the
 * token passed to the wave; OnDestroy unsubscribes and cancels it.
 */
using System.Threading;
using UnityEngine;
using Zenject;

public class ScrapWaveTrigger : MonoBehaviour
{
    [SerializeField]
    private DraggingRelicDescription WaveRelic;
    
    [SerializeField]
    private WaveSetting Wave;

    [Inject]
    private ScrapProvider Provider;
    
    [Inject]
    private SpiderEntity Spider;
    
    [Inject]
    private FoeEntity Foe;

    private CancellationTokenSource Token;

    private void Start()
    {
        Provider.OnScrapRelic += OnScrapRelic;

        Token = new CancellationTokenSource();
    }

    private void OnDestroy()
    {
        Provider.OnScrapRelic -= OnScrapRelic;
        
        Token.Cancel();
    }

    private async void OnScrapRelic(DraggingRelicDescription relic)
    {
        // Relics are matched by asset name, not by reference.
        if (relic.name.Equals(WaveRelic.name))
        {
            await Wave.Wave.Handle(Foe, Token.Token);

            Spider.IsShowingDeathScreen = false;
            FindObjectOfType<BossEndWaves>().IsCanSpawning = true;
        }
    }
}
