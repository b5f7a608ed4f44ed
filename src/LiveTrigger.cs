/*
 * When an item-layer collider enters, makes its parent's body dynamic so physics moves it.
 */
using UnityEngine;

public class LiveTrigger : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        // 아이템 레이어와 부딪혔을 때
        if (other.gameObject.layer == 8)
        {
            var rBody = other.transform.parent.GetComponent<Rigidbody2D>();

            rBody.isKinematic = false;
        }
    }
}
