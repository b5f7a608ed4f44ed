using UnityEngine;

public class EndChecker : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D other)
	{
		// Only layer 9 colliders end the round; anything else passing through is ignored.
		if (other.gameObject.layer == 9)
		{
			SingletonBehaviour<GameManager>.Instance.GameOverProcess();
		}
	}
}
