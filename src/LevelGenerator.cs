/*
 * Tests whether a position is boxed in by cells that pass every given predicate. From position, it
 * walks toward smaller y down to startPoint.y, toward larger y up to endPoint.y, toward smaller x
 * to startPoint.x and toward larger x to endPoint.x. Each walk succeeds on the first cell,
 * position included, where all predicates hold. The result is true only when all four walks
 * succeed.
 */
using System.Linq;
using System;
using UnityEngine;

public class LevelGenerator : ILevelGenerator
{
    public bool CanGenerate(Vector3Int startPoint, Vector3Int endPoint, Vector3Int position, params Func<Vector3Int, bool>[] customCheck)
    {
        bool rightCanSet = false;
        bool leftCanSet = false;
        bool upCanSet = false;
        bool downCanSet = false;

        Vector3Int pointVector = position;
        Vector3Int point = endPoint;
        pointVector.y = position.y;

        //up
        while (pointVector.y >= startPoint.y)
        {
            if (customCheckFunc(customCheck))
            {
                upCanSet = true;
                break;
            }
            else
                pointVector.y--;
        }

        pointVector.y = position.y;

        //down
        while (pointVector.y <= point.y)
        {
            if (customCheckFunc(customCheck))
            {
                downCanSet = true;
                break;
            }
            else
                pointVector.y++;
        }

        //Left
        pointVector = position;
        pointVector.x = position.x;
        while (pointVector.x >= startPoint.x)
        {
            if (customCheckFunc(customCheck))
            {
                leftCanSet = true;
                break;
            }
            else
                pointVector.x--;
        }

        pointVector.x = position.x;

        //Right
        while (pointVector.x <= point.x)
        {
            if (customCheckFunc(customCheck))
            {
                rightCanSet = true;
                break;
            }
            else
                pointVector.x++;
        }

        return rightCanSet && leftCanSet && upCanSet && downCanSet;

        bool customCheckFunc(Func<Vector3Int, bool>[] predicates)
        {
            // With no predicates every cell passes, so the result is just whether position lies
            // between startPoint and endPoint on both axes; All stops at the first false
            // predicate.
            if (predicates == null || predicates.Length <= 0)
                return true;
            else
                return predicates.Select(x => x.Invoke(pointVector)).All(B => B == true);
        }
    }
}
