/*
 * Drives the minefield ability once activated, either on unlock or, with IsActivatedOnStart, as
 * soon as the spider is set; activation needs Foe already set. When a wave spawns, mines are
 * thrown one by one from the spider to spaced landing points; when a wave ends, the remaining ones
 * detonate silently. A mine set off by a unit reports through OnMineDetonated, which damages
 * enemies in a box beside it and drops the mine from the list.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;


public class MinefieldEntity : TalentContainer, IPlayerAbility, IDependenceOnSpider, IHealthTransmitter, System.IDisposable,
  IDependenceOnFoe
{
  /// <summary>
  /// Serves both as the retry limit for the position search and as the collider buffer size, so one
  /// explosion damages at most 16 colliders.
  /// </summary>
  private const int SearchMinePositionCicleCount = 16;
  private const float MineDeployPositionX = -0.45f;

  [Inject] private TalentInjector Injector;

  private FoeEntity Foe;
  private SpiderEntity Spider;

  private MinefieldDescription Description;
  private List<Mine> Mines;
  private Collider2D[] HitEnemyColliders;
  private bool IsInited;
  private CancellationTokenSource SpawnMinesToken;
  private float ExplosionDistance;
  private float ExplosionDamage;
  private float MineSpawnCount;

  string IHealthTransmitter.Name => "Minefield";
  TeamTag IHealthTransmitter.Team => null;
  public bool IsLocked { get; set; }

  public MinefieldEntity()
  {
    HitEnemyColliders = new Collider2D[SearchMinePositionCicleCount];
  }

  ~MinefieldEntity()
  {
    if (IsInited) Foe.OnWaveSpawned -= CheckWave;
    if (SpawnMinesToken != null) SpawnMinesToken.Cancel();
  }


  public void SetFoe(FoeEntity foe)
  {
    Foe = foe;
  }


  public void Dispose()
  {
    if (!Description.IsUnlocked)
      Description.OnUnlock -= Unlock;

    Description.IsUnlocked = false;
  }

  [Inject]
  private void SetDescription(MinefieldDescription description)
  {
    AbilityDescription = description;
    Description = description;
    Description.OnUnlock += Unlock;

    OnParametersChanged();
  }

  public void Unlock()
  {
    Description.OnUnlock -= Unlock;
    Activate();
  }

  private void Activate()
  {
    Injector.ImplementContainers(this);
    Mines = new List<Mine>();
    Foe.OnWaveSpawned += CheckWave;
    IsInited = true;
  }

  private void CheckWave(bool isSpawned)
  {
    if (isSpawned)
    {
      SpawnMines();
    }
    else
    {
      DetonateMines();
    }
  }

  private async void SpawnMines()
  {
    if (IsLocked) return;

    // Copied so a parameter change mid-wave cannot change this wave's count; it can be fractional,
    // and 6.5 throws 7 mines.
    float mineSpawnCount = MineSpawnCount;
    SpawnMinesToken = new CancellationTokenSource();

    for (int i = 0; i < mineSpawnCount; i++)
    {
      Mine mine = Mine.CreateMine(Description);
      Vector2 finalPosition = GetNextMinePosition();

      mine.Throw(Spider.MineSpawnPosition, finalPosition, Description.ThrowingMineTime, () => AdvancedAudioManager.Play(Description.Deploy));
      AdvancedAudioManager.Play(Description.ThrowMine);
      mine.OnDetonated += OnMineDetonated;

      Mines.Add(mine);
      // Spaces throws by MineSpawnDelay seconds; the landing sound plays through each mine's
      // deploy callback when it arrives.
      await Task.Delay((int)(Description.MineSpawnDelay * 1000), SpawnMinesToken.Token);
    }

    SpawnMinesToken = null;
  }

  private Vector2 GetNextMinePosition()
  {
    float y;
    int cicleInc = SearchMinePositionCicleCount;
    float randomDirection;
    bool endCheckRequest;

    // Draws a height on a random side of the spider and rejects it if it lies within
    // MineSpawnMagnitude of any tracked mine's landing height, including mines still flying; after
    // 16 rejections the last draw is used. Example: with the spider at 0, range 5 to 10, magnitude
    // 1 and a mine at 7, a draw of 7.5 is rejected and -6 is accepted.
    do
    {
      randomDirection = Random.value > 0.5f ? 1 : -1;
      y = Random.Range(Description.MineSpawnDistance.x, Description.MineSpawnDistance.y);
      y *= randomDirection;
      y += Spider.Position.y;
      endCheckRequest = true;

      for (int i = 0; i < Mines.Count; i++)
        if (Mathf.Abs(Mines[i].DeployPosition.y - y) < Description.MineSpawnMagnitude)
        {
          endCheckRequest = false;
          cicleInc--;
          break;
        }
    } while (!endCheckRequest && cicleInc > 0);

    return new Vector2(MineDeployPositionX, y);
  }

  private void DetonateMines()
  {
    // Silent detonation raises no OnDetonated, so wave-end mines deal no damage and play no sound;
    // each still animates and destroys itself.
    while (Mines.Count > 0)
    {
      Mines[0].Detonate(true);
      Mines.RemoveAt(0);
    }
  }

  private void OnMineDetonated(Mine mine)
  {
    mine.OnDetonated -= OnMineDetonated;

    OverlapExplosion(mine);
    AdvancedAudioManager.Play(Description.Explosive);
    Mines.Remove(mine);
  }

  private void OverlapExplosion(Mine mine)
  {
    Vector2 position = mine.Position;

    mine.RenderExplosion(ExplosionDistance);
    Vector2 colliderSize = new Vector2(ExplosionDistance, Description.ExplosionRadius);

    // The box is ExplosionDistance wide and base ExplosionRadius tall, shifted left by half its
    // width so it spans leftward from the mine: a mine at x -0.45 with distance 3 covers -3.45 to
    // -0.45.
    int count = Physics2D.OverlapBoxNonAlloc(
      position - (ExplosionDistance / 2 * Vector2.right), colliderSize
      , 0, HitEnemyColliders, Description.EnemiesLayer);

    for (int i = 0; i < count; i++)
    {
      if (HitEnemyColliders[i].TryGetComponent(out UnitViewCollider collider))
      {
        HealthActions.Damage(this, collider.Unit.Entity, ExplosionDamage, position);
      }

      // Cleared so the shared buffer keeps no collider references between explosions.
      HitEnemyColliders[i] = null;
    }
  }

  protected override void OnParametersChanged()
  {
    ExplosionDistance = ApplyParameter(Description.ExplosionRadiusParam, Description.ExplosionRadius);
    ExplosionDamage = ApplyParameter(Description.ExplosionDamageParam, Description.ExplosionDamage);
    MineSpawnCount = Description.MineSpawnCount + AccumulateParameter(Description.MineCountParam);
  }


  void IDependenceOnSpider.SetSpider(SpiderEntity spider)
  {
    Spider = spider;
    if (Description.IsActivatedOnStart) Activate();
  }
}
