/*
 * Picks the next element for a gamepad move within a group's list, either by list order or by
 * screen position. Both methods return false and hand back oldSelected when the list has fewer
 * than two elements; the direction-based one instead returns false with a default result when no
 * candidate fits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GamepadSelectableFunction
{
    /// <summary>
    /// The dominant stick axis decides the step: right is +1, left -1, up -1 and down +1, with
    /// equal axes treated as vertical. For example, (0.2, 0.9) steps to the previous index. It then
    /// walks that way to the first selectable element. If oldSelected isn't listed, IndexOf gives
    /// -1, so a forward step starts at the first element and a backward step finds nothing.
    /// </summary>
    public static bool ChangeSelected_ListBased<T>(Vector2 direction, List<T> groupSelectables, T oldSelected, out T newSelected) where T : IGamepadNavigatable
    {
        int count = groupSelectables.Count;
        if (count >= 2)
        {
            int index = groupSelectables.IndexOf(oldSelected);
            int increment = (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) ? (direction.x > 0 ? 1 : -1) : (direction.y > 0 ? -1 : 1);
            if (increment > 0)
            {
                for (int i = index + 1; i < count; i++)
                {
                    if (groupSelectables[i].IsSelectable)
                    {
                        newSelected = groupSelectables[i];
                        return true;
                    }
                }
            } else
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    if (groupSelectables[i].IsSelectable)
                    {
                        newSelected = groupSelectables[i];
                        return true;
                    }
                }
            }

        }
        newSelected = oldSelected;
        return false;
    }

    public static bool ChangeSelected_DirectionBased<T>(Vector2 inputDirection, List<T> groupSelectables, T oldSelected, out T newSelected) where T : IGamepadNavigatable
    {
        if (groupSelectables.Count < 2)
        {
            newSelected = oldSelected;
            return false;
        }

        inputDirection.Normalize();

        newSelected = default;
        bool changey = false;

        Vector3 oldPoint = oldSelected.Position;
        Vector3 diff = Vector3.zero;
        float distance, angle;
        float distanceScore = float.MaxValue;

        foreach (T selectable in groupSelectables)
        {
            if (!selectable.IsSelectable)
            {
                continue;
            }

            diff.x = selectable.Position.x - oldPoint.x;
            diff.y = selectable.Position.y - oldPoint.y;
            distance = diff.magnitude;

            // Skips elements stacked on the old position, which includes oldSelected itself. Only
            // x and y are compared, so depth is ignored.
            if (distance <= 0.0625f)
            {
                continue;
            }

            //Normalize Vector and Calculate Vector based Direction Score
            angle = Vector3.Dot(diff / distance, new Vector3(inputDirection.x, inputDirection.y, 0));

            //When One Selectable is in right direction and nearer than all other ones yet checked
            if (angle >= GamepadConst.Cos_45_Degree && (distance / angle) < distanceScore)
            {
                // Dividing distance by the cosine favours well-aligned candidates. One 2 units
                // away straight ahead scores 2, while one 1.5 away with cosine 0.8 scores 1.875
                // and wins.
                distanceScore = distance / angle;
                newSelected = selectable;

                changey = true;
            }
        }
        return changey;
    }
}
