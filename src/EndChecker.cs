using UnityEngine;

public class EndChecker : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D other)
	{
		// Only the ball's layer ends the round; anything else passing through is ignored.
		if (other.gameObject.layer == GameManager.BallLayer)
		{
			SingletonBehaviour<GameManager>.Instance.GameOverProcess();
		}
	}
}
