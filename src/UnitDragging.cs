/*
 * Keeps the shared DraggingStorage in step with the hero's speed and the rope visuals. Dropping
 * takes the last item in the list, removes its link, returns resources to the world's list and
 * reslows the hero by the remaining total weight. Talent parameters are merged by tag and turned
 * into a weight-penalty level and a moving-speed modifier. Spider statuses other than Waiting and
 * WaitingInSpider drop everything. The hero and world arrive through separate setters that must
 * run before Initialize and any drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Physics;
using UnityEngine;
using Zenject;

public class UnitDragDescription : AbilityDescription
{
    public TalentParameterTag SpeedParam;
    public TalentParameterTag PenaltyParam;
    public List<float> WeightSpeedMultiplier;
    public List<float> DistanceDragResource;
    public LayerMask SendResourcesTriggerLayer;
    public LayerMask IgnoredLayersOnTakeResource;

    [Header("Graphics")]
    public LinkView Link;
}

[Obsolete]
public class UnitDragEntity : IPlayerAbility, ITalentContainer, IInitializable, IDisposable, IDependenceOnPlayer,
    IDependenceOnAnotherAbility, IDependenceOnWorld, ICollisionTriggerEnter, IDependenceOnSpider
{
    public event Action<IEnumerable<ResourceEntity>>
        OnScrapResources = (a) => { };

    public event Action<IEnumerable<ResourceEntity>> OnScrapRelicts = (a) => { };
    private TalentInjector Injector;
    private IUnitEntity Entity;
    private UnitDrillingEntity Drilling;
    private ITakingInput Input;
    private WorldEntity Level;
    private SpiderEntity Spider;
    private UnitDragDescription Description;
    private ScrapProvider Provider;
    private List<ParamData> ParamsData;
    List<LinkView> Links = new List<LinkView>();
    private DraggingStorage Storage;
    int WeightSpeedLevel;

    public List<TalentDescription> Talents => Description.Talents;
    
	
    public UnitDragEntity()
    {
        ParamsData = new List<ParamData>();
    }

    [Inject]
    void Inject(UnitDragDescription	description, DraggingStorage storage, ITakingInput takingInput, ScrapProvider provider, TalentInjector injector)
    {
        Storage = storage;
        Description = description;
        Input = takingInput;
        Provider = provider;
        Injector = injector;
    }

    void OnBreakBlock(IEnumerable<ResourceEntity> resource)
    {
        if (resource is null) return;
        Level.LevelResources.AddRange(resource);
    }

    void OnTriggerUnitEnter(Collider2D collider)
    {
    }

    void OnTakeInput()
    {
    }

    void OnInputDrop()
    {
        if (Storage.Draggings.Count > 0)
        {
            // Takes the last entry of the list, so with items A then B appended, B is dropped
            // first.
            var dragging = Storage.Draggings[Storage.Draggings.Count - 1];
            RemoveDragging(dragging);
        }
    }

    private void RemoveDragging(IDragging dragging)
    {
        // Removal comes before SetSlow so the new slow no longer counts this item's weight.
        Storage.Draggings.Remove(dragging);
        HideLink(dragging);
        dragging.OnDrop();
        SetSlow();
        if (dragging is ResourceEntity resource) Level.LevelResources.Add(resource);
    }

    void SetSlow()
    {
        // For example, weights 2 and 3 with a multiplier of 0.1 at the current level give
        // Slow(0.5); an empty storage gives Slow(0).
        var weigh = Storage.Draggings.Select(resource => resource.Weight).Sum();
        Entity.Slow(Description.WeightSpeedMultiplier[WeightSpeedLevel] * weigh);
    }

    void ShowLink(IDragging dragging)
    {
        var link = GameObject.Instantiate(Description.Link);
        // When the rope breaks, the link's callback runs the same removal path as a manual drop.
        link.Init(Entity, dragging, () =>
        {
            RemoveDragging(dragging);
        });
        Links.Add(link);
    }
    void HideLink(IDragging dragging)
    {
        // Only the first link for this dragged object is removed.
        for (int i = 0; i < Links.Count; i++)
        {
            if (Links[i].Dragging == dragging)
            {
                Links[i].Remove();
                Links.RemoveAt(i);
                return;
            }
        }
    }
    private void SpiderStatusChanged(SpiderEntity.SpiderStatus status)
    {
        switch (status)
        {
            case SpiderEntity.SpiderStatus.Waiting:
                break;
            case SpiderEntity.SpiderStatus.WaitingInSpider:
                break; default:
                DropAllDraggable();
                break;
        }
    }

    public void DropAllDraggable()
    {
        // Each pass removes one entry through OnInputDrop, so the loop ends when the storage is
        // empty.
        while (Storage.Draggings.Count > 0)
        {
            OnInputDrop();
        }
    }

    void ITalentContainer.SetTalent(TalentDescription talent)
    {
        // Each incoming parameter absorbs any stored entry with the same tag, which is removed and
        // the sum re-added at the end. For example, a stored Speed of 0.2 plus a talent's Speed of
        // 0.3 leaves one Speed entry of 0.5.
        for (int i = 0; i < talent.Params.Count; i++)
        {
            var parameter = talent.Params[i];
            for (int j = 0; j < ParamsData.Count; j++)
            {
                if (ParamsData[j].Parameter == talent.Params[i].Parameter)
                {
                    parameter.Value += ParamsData[j].Value;
                    ParamsData.RemoveAt(j);
                    break;
                }
            }
            ParamsData.Add(parameter);
        }

        UpdateModifiers();
    }

    void UpdateModifiers()
    {
        for (int i = 0; i < ParamsData.Count; i++)
        {
            if (ParamsData[i].Parameter == Description.PenaltyParam)
            {
                // The penalty value is truncated to an index into WeightSpeedMultiplier, so 1.7
                // selects entry 1.
                WeightSpeedLevel = (int)ParamsData[i].Value;
            }
            else if (ParamsData[i].Parameter == Description.SpeedParam)
            {
                Entity.SetMovingSpeedModifier(ParamsData[i].Value);
            }
        }
    }

    public void Initialize()
    {
        // Needs InjectHero to have run, because the hero's collision trigger is used here.
        Entity.Collision.SetHandlerEnter(this);
        Input.OnDrop += OnInputDrop;
        Input.OnTake += OnTakeInput;
        Injector.ImplementContainers(this);
        Log.w("Initialize");
    }
    public void Dispose()
    {
        Entity.Collision.RemoveHandlerEnter(this);
        Input.OnDrop -= OnInputDrop;
        Input.OnTake -= OnTakeInput;
    }

    public void InjectHero(PlayerEntity player, IUnitEntity hero)
    {
        Entity = hero;
    }

    public void SetFuncSet(Func<Type, IPlayerAbility> func)
    {
        Drilling = (UnitDrillingEntity)func(typeof(UnitDrillingEntity));
    }

    public void SetWorld(WorldEntity world)
    {
        Level = world;
    }
    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        OnTriggerUnitEnter(collision);
    }

    public bool IsLocked { get; set; }

    void IDependenceOnSpider.SetSpider(SpiderEntity spider)
    {
        Spider = spider;
        Spider.OnChangeStatus += SpiderStatusChanged;
    }
}
