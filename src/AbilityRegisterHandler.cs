/*
 * Adds a locally injected list of talent containers to the shared TalentInjector when Zenject
 * initializes this handler. It removes the same containers on disposal, so they receive talents
 * only while the handler lives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;

public class AbilityRegisterHandler : IInitializable, IDisposable
{
    private readonly List<ITalentContainer> TalentContainers;
    private readonly TalentInjector TalentInjector;

    /// <summary>
    /// InjectSources.Local limits the list to containers bound in this handler's own context, not
    /// in parent contexts.
    /// </summary>
    public AbilityRegisterHandler([Inject(Source = InjectSources.Local)] List<ITalentContainer> talentContainers,
        TalentInjector injector)
    {
        TalentContainers = talentContainers;
        TalentInjector = injector;
    }

    public void Initialize()
    {
        TalentInjector.ImplementContainers(TalentContainers.ToArray());
    }

    public void Dispose()
    {
        TalentInjector.RemoveContainers(TalentContainers.ToArray());
    }
}
