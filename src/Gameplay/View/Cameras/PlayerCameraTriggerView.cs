/*
 * Camera zone that, on entry, points its PlayerCameraDescription at the injected player before the
 * description is pushed.
 */
using Zenject;

namespace Gameplay.View.Cameras
{
    public class PlayerCameraTriggerView : CameraTriggerViewBase<PlayerCameraDescription>
    {
        private PlayerEntity Player;

        [Inject]
        private void Inject(PlayerEntity handler)
        {
            // Keeps the first injected player if Inject runs again.
            if (Player == null)
            {
                Player = handler;
            }
        }

        protected override PlayerCameraDescription Setting(PlayerCameraDescription description)
        {
            description.Inject(Player);
            return description;
        }
    }
}
