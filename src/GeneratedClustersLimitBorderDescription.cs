/*
 * Balance data with upper and lower integer positions and a border GameObject.
 */
using UnityEngine;
public class GeneratedClustersLimitBorderDescription : Balance.BalanceObject
{
    public int UpPos;
    public int DownPos;
    public GameObject Border;
}
