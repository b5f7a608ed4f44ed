/*
 * Abstract script base: each subclass must implement OnBackProgress itself.
 */
using UnityEngine;

public abstract class ViewBase : MonoBehaviour
{
    public abstract void OnBackProgress();
}
