/*
 * When a block's collider enters this trigger, the block's entire set is destroyed with effects.
 */
using UnityEngine;

public class BoostChecker : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        var block = other.gameObject.transform.parent.GetComponent<BlockItem>();
        if (null != block)
        {
            block.GetParent().DoDeadEffect();
        }
    }
}
