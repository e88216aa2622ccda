using System;
using UnityEngine;
using Zenject;

/// <summary>
/// Shows the relic of a wow location on its prefab. Once the relic is scrapped, the shown relic is
/// hidden and OnScrapResource is raised.
/// </summary>
public class RelicVisible : MonoBehaviour
{
    [SerializeField] private SpriteRenderer RelicRenderer;

    [Inject] private ScrapProvider Scrap;

    public event Action OnScrapResource = () => { };

    private ResourceEntity Relic;

    public void InitRelic(ResourceEntity relic)
    {
        Relic = relic;
        if (RelicRenderer)
        {
            RelicRenderer.sprite = relic.Description.WalletResourceSprite;
            RelicRenderer.enabled = true;
        }

        Scrap.OnScrapEntity += OnScrapEntity;
    }

    private void OnDestroy()
    {
        if (Relic != null)
        {
            Scrap.OnScrapEntity -= OnScrapEntity;
        }
    }

    private void OnScrapEntity(ResourceEntity entity)
    {
        if (entity != Relic)
        {
            return;
        }

        Scrap.OnScrapEntity -= OnScrapEntity;
        Relic = null;
        if (RelicRenderer)
        {
            RelicRenderer.enabled = false;
        }

        OnScrapResource();
    }
}
