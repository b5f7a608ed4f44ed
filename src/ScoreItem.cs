/*
 * Holds the Text that shows one score item's value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreItem : MonoBehaviour
{
    public Text text;
}
