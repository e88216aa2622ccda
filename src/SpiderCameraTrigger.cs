/*
 * Gives each spider camera description passed through Setting the injected SpiderEntity, then
 * returns that same description.
 */
using Zenject;
using Gameplay;
using Gameplay.View.Cameras;

public class SpiderCameraTrigger : CameraTriggerViewBase<SpiderCameraDescription>
{
    [Inject]
    private SpiderEntity SpiderEntity;

    protected override SpiderCameraDescription Setting(SpiderCameraDescription description)
    {
        description.Inject(SpiderEntity);

        return description;
    }
}
