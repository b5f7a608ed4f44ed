/*
 * Holds the two images, main and overay, of a shining star.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShiningStarItem : MonoBehaviour
{
    public Image main;
    public Image overay;
}
