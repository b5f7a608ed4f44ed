using UnityEngine;

public class GameOverChecker : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D other)
	{
		// The ball has left the tower: the camera stops, and EndChecker ends the round.
		if (other.gameObject.layer == GameManager.BallLayer)
		{
			SingletonBehaviour<GameManager>.Instance.GameOver();
		}
	}
}
