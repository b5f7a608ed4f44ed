/*
 * Clears whatever enters its trigger: a block on the collider's parent is killed, a ball-layer
 * object is deactivated, and anything else is logged and destroyed.
 */
using UnityEngine;

public class DestroyChecker : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D other)
	{
		BlockItem component = other.gameObject.transform.parent.GetComponent<BlockItem>();
		if (null != component)
		{
			component.Dead();
		}
		else if (other.gameObject.layer == GameManager.BallLayer)
		{
			other.gameObject.SetActive(false);
		}
		else
		{
			Debug.LogError("OnTriggerEnter2D " + other.name);
			Destroy(other.gameObject);
		}
	}
}
