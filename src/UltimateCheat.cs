/*
 * Developer toggle removed unless cheats are enabled in the build: F8 switches wave skipping, a
 * spider speed change and immortality together, and F7 advances to the next night.
 */
using UnityEngine;
using Zenject;

public class UltimateCheat : MonoBehaviour
{
    [Inject]
    private SpiderEntity SpiderEntity;
    [Inject]
    private FoeEntity FoeEntity;
    [Inject]
    private TimeEntity TimeEntity;

    private bool State;

    private void Start()
    {
        if (!ShortAccess.Build.CheatsEnable)
        {
            Destroy(this);    
        }

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F8))
        {
            // Turning off passes -15 where turning on passed 15, keeping the two calls opposite.
            if (State)
            {
                FoeEntity.SkipWaves = false;
                SpiderEntity.SetSpeedByCheats(-15f);
                SpiderEntity.Health.IsImmortal = false;
            }
            else
            {
                FoeEntity.SkipWaves = true;
                SpiderEntity.SetSpeedByCheats(15f);
                SpiderEntity.Health.IsImmortal = true;
            }

            State = !State;
        }
        
        if (Input.GetKeyDown(KeyCode.F7))
        {
            TimeEntity.NextNight();
        }
    }
}
