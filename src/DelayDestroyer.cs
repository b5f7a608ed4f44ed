using UnityEngine;

public class DelayDestroyer : MonoBehaviour
{
    public float delay;

    private void OnEnable()
    {
        // The object goes back to the pool after delay seconds, counted again on each re-enable
        // from the pool; a call still pending from an earlier enable is dropped.
        CancelInvoke("DelayDestroy");
        Invoke("DelayDestroy", delay);
    }

    private void DelayDestroy()
    {
        SingletonBehaviour<ObjectPoolManager>.Instance.DespwanObject(gameObject);
    }
}
