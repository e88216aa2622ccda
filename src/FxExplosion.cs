/*
 * Visual explosion effect. It spawns one View at its own centre, and unless OnceExplosion is set
 * it also fills a circle of the given radius with jittered grid points. It spawns a View at each
 * point in shuffled order, pausing briefly between some of them. When DestroyByTime is set, the
 * effect object destroys itself DestroyTime seconds after spawning finishes.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class FxExplosion : MonoBehaviour
{
    private const float BlowsDelayTimeMultiplier = 10;
    
    [SerializeField] private GameObject View;
    [SerializeField] private float ExplosionSize = 0; 
    [SerializeField] private float Density = 0.7f;
    [SerializeField] private float DensityOffset = 6f;
    [SerializeField] private bool OnceExplosion;
    [SerializeField] private bool DestroyByTime = true;
    [SerializeField] private float DestroyTime = 2;
    
    public void BlowUp(float radius)
    {
        Instantiate(View, transform);

        if (!OnceExplosion)
        {
            var origin = transform.position;
            
            var positions = new List<Vector2>();
            // Each grid step is Density plus up to 1/DensityOffset; with the defaults that is 0.7
            // to about 0.87. Each column is offset by up to 1/3 on both axes, and points outside
            // the radius are dropped.
            for (float x = -radius + ExplosionSize; x < radius - ExplosionSize; x += Density + UnityEngine.Random.value / DensityOffset)
            {
                var sShift = new Vector3(UnityEngine.Random.value / (DensityOffset / 2), UnityEngine.Random.value / (DensityOffset / 2));
                for (float y = -radius + ExplosionSize; y < radius - ExplosionSize; y += Density + UnityEngine.Random.value / DensityOffset)
                {
                    var temp = new Vector3(x,y) + sShift;

                    if (temp.sqrMagnitude < radius * radius)
                        positions.Add(origin + temp);
                }
            }
            
            // Ordering by fresh GUIDs shuffles the points, so the blasts spread in random order.
            StartCoroutine(ExplosionProcess(positions.OrderBy(p => System.Guid.NewGuid())));
        }
        else
        {
            if (DestroyByTime)
                Destroy(gameObject, DestroyTime);
        }
    }
    
    private IEnumerator ExplosionProcess(IOrderedEnumerable<Vector2> positions)
    {
        foreach (var position in positions)
        {
            var instance = Instantiate(View, transform);
            instance.transform.position = position;

            // The delay falls in [-0.05, 0.05), and only positive values wait, so about half the
            // spawns pause, each for less than 0.05 s.
            var delayTime = (UnityEngine.Random.value - 0.5f) / BlowsDelayTimeMultiplier;

            if (delayTime > 0)
            {
                delayTime = Mathf.Clamp01(delayTime);
                yield return new WaitForSeconds(delayTime);
            }
        }
        
        if (DestroyByTime)
            Destroy(gameObject, DestroyTime);
    }
}
