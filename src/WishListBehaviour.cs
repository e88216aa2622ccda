/*
 * On Start, keeps this object active only if the build settings enable the wish list.
 */
using UnityEngine;

public class WishListBehaviour : MonoBehaviour
{
    [SerializeField] Balance.BuildSettings Build;
    void Start()
    {
        gameObject.SetActive(Build.ShowWishList);
    }
}
