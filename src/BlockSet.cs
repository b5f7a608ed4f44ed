/*
 * Groups the BlockItems under it, colours them by height, kills them all together, and destroys
 * itself once its last block has died.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BlockSet : MonoBehaviour
{
    public int BlockDepth;
    private int aliveBlockCnt;
    [System.NonSerialized] public List<BlockItem> items;

    private void Awake()
    {
        // Inactive children are included, so every block counts toward the alive total.
        items = GetComponentsInChildren<BlockItem>(true).ToList();
        foreach (var blockItem in items)
        {
            blockItem.SetParent(this);
        }

        aliveBlockCnt = items.Count;
    }

    public void SetColor()
    {
        for (int i = 0; i < items.Count; i++)
        {
            var block = items[i];

            // The offset is the negated sum of the block's and the set's local y, so lower blocks
            // get larger offsets; e.g. set y -3 and block y 1 give 2.
            var offset = -(block.transform.localPosition.y + transform.localPosition.y);

            var color = SingletonBehaviour<GameManager>.Instance.GetColor(offset);
            block.SetColor(color);
        }
    }

    public void DoDeadEffect()
    {
        foreach (var blockItem in items)
        {
            blockItem.DoDeadWithEffect();
        }
    }

    public void Dead()
    {
        aliveBlockCnt--;
        // At zero the whole set object is destroyed.
        if (aliveBlockCnt == 0)
        {
            Destroy(gameObject);
        }
    }
}
