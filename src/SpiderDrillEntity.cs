/*
 * Drives a drill ray through a row of wall blocks. It opens the view, then on each step extends
 * the ray one block, fully breaks that block and collects its resources. Finally it retracts the
 * ray and calls the success callback.
 */
using System;
using UnityEngine;

public class SpiderDrillEntity
{

    public SpiderDrillEntity(WorldEntity world, int blocksCount, float timeForDrilling, SpiderDrillView view)
    {
        World = world;
        BlocksCount = blocksCount;
        TimeForDrilling = timeForDrilling;

        view.ResetRay(0, true);
        View = view;
    }

    public async System.Threading.Tasks.Task Drill(Vector3Int direction, Action onSuccessfulOpeningCallback)
    {
        var enter = World.Wall.CurrentBranch.GetCellPosition(World.CurrentBranch.EnterPosition);

        // With no block at the entry cell, nothing runs and the callback is never called.
        if (!World.CurrentBranch.TryGetBlock(enter, out var block, false))
        {
            return;
        }
        await View.Enable();
        // Each step lasts TimeForDrilling / BlocksCount, e.g. 2 s over 4 blocks gives 0.5 s; the
        // first step (i = 1) targets the entry cell itself.
        var time = TimeSpan.FromSeconds(TimeForDrilling / BlocksCount);
        for (int i = 1; i <= BlocksCount; i++)
        {
            if (World.Wall.CurrentBranch.TryGetBlock(enter + direction * (i - 1), out var nextBlock, false))
            {
                View.SetSize(i);
                if (!nextBlock.IsBreakable)
                {
                    break;
                }


                nextBlock.TakeDamage(nextBlock.MaxHealth, World.CurrentBranch.EnterPosition);
                var resourceEntities = nextBlock.GetResource(World.CurrentBranch.EnterPosition);
                if (resourceEntities != null)
                    World.LevelResources.AddRange(resourceEntities);
            }

            await System.Threading.Tasks.Task.Delay(time);
        }

        await System.Threading.Tasks.Task.Delay(time);
        // ResetRay is not awaited, so the callback runs as the retract starts.
        View.ResetRay(TimeForDrilling);
        onSuccessfulOpeningCallback();
    }



    private int BlocksCount;
    private float TimeForDrilling;

    private WorldEntity World;
    private SpiderDrillView View;
}
