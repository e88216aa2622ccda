using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class EnemyAi : System.IDisposable
{
    public Transform Target;
    public IUnitEntity Unit { get; }
    
    private AiBehaviour Behaviour;
    private FoeEntity FoeEntity;
    private CancellationTokenSource DisposedSource;
    private EnemyDescription Description;
    private Vector3[] SpawningMovingPath;
    private int MovingPathPointIndex;
    private bool IsStartedBehaviourLogic;
    private AiContext Context;

    public EnemyAi(IUnitEntity unit, EnemyDescription description, AiBehaviour aiBehaviour, FoeEntity foeEntity, Vector3[] spawningMovingPath)
    {
        Unit = unit;
        FoeEntity = foeEntity;
        Behaviour = aiBehaviour;
        SpawningMovingPath = spawningMovingPath;
        MovingPathPointIndex = 0;
        Description = description;

        DisposedSource = new CancellationTokenSource();
    }
    
    [Inject]
    public void Inject(InjectedCreatingPrefabsFactory factory)
    {
        factory.Inject(Behaviour);

        // With an empty spawn path the behaviour starts at once, because Tick never reaches the
        // end-of-path branch. It starts here, once its abilities are injected.
        if (SpawningMovingPath.Length == 0)
        {
            ExecuteBehaviour();
        }
    }
    
    /// <summary>
    /// Runs the life cycle once; the IsStartedBehaviourLogic flag makes repeated calls from the
    /// constructor and Tick harmless.
    /// </summary>
    public async void ExecuteBehaviour()
    {
        if(IsStartedBehaviourLogic)
            return;
        
        IsStartedBehaviourLogic = true;
        
        Context = new AiContext
        {
            Unit = this.Unit,
            FoeEntity = this.FoeEntity,
            Description = this.Description,
            Token = this.DisposedSource.Token,
            CanStartDeathBehaviour = true
        };
        
        await Behaviour.LifeCycleExecute(Context);
    }

    /// <summary>
    /// Has no effect before ExecuteBehaviour has run, since Context stays null until then.
    /// </summary>
    public void PauseExecutingBehaviour(bool isPause)
    {
        if (Context != null)
            Context.IsPause = isPause;
    }

    /// <summary>
    /// Cancels the running life cycle, then either plays the death behaviour under a fresh token or
    /// destroys the unit directly. A unit stopped while still on its spawn path has no context yet
    /// and plays its death behaviour.
    /// </summary>
    public async Task StopExecutingBehaviour()
    {
        IsStartedBehaviourLogic = false;
        DisposedSource.Cancel();
        if (Context == null || Context.CanStartDeathBehaviour)
        {
            // The old source is already cancelled, so the death behaviour gets a new token of its
            // own.
            DisposedSource = new CancellationTokenSource();
            
            Context = new AiContext
            {
                Unit = this.Unit,
                FoeEntity = this.FoeEntity,
                Description = this.Description,
                Token = this.DisposedSource.Token,
                CanStartDeathBehaviour = true
            };
            
            await Behaviour.DeathExecute(Context);

            DisposedSource.Dispose();
        }
        else
        {
            Unit.Destroy();
        }

        DisposedSource = null;
    }

    public void Tick()
    {
        Unit.Tick();
        
        // Once the path is used up the unit stays put here and the behaviour drives it.
        if(MovingPathPointIndex >= SpawningMovingPath.Length)
            return;
        
        if(SpawningMovingPath.Length == 0)
            return;

        Vector2 point = SpawningMovingPath[MovingPathPointIndex];
        
        // A waypoint counts as reached within 0.3 units, so an exact hit is not required.
        if (Vector2.Distance(point, Unit.Position) <= 0.3f)
        {
            MovingPathPointIndex++;

            if (MovingPathPointIndex >= SpawningMovingPath.Length)
            {
                ExecuteBehaviour();
                return;
            }
        }

        Unit.Move(point - Unit.Position);
    }

    public bool CheckDescription(EnemyDescription description) =>
        Description == description;

    /// <summary>
    /// The returned task is not awaited, so disposal comes back before any death behaviour ends.
    /// </summary>
    public void Dispose() => StopExecutingBehaviour();
}
