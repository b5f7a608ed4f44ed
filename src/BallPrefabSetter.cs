/*
 * Picks the ball prefab by list index; an out-of-range six id throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallPrefabSetter : MonoBehaviour
{
    public List<GameObject> ballPrefabs;

    public GameObject GetBallPrefab(int sixId)
    {
        return ballPrefabs[sixId];
    }
}
