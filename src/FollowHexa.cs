using UnityEngine;

public class FollowHexa : MonoBehaviour
{
	public GameObject hexa;
	bool bFollw = false;
	public void SetFollow(bool value)
	{
		bFollw = value;
	}

	// Use this for initialization
	private void Start ()
    {
        hexa = SingletonBehaviour<GameManager>.Instance.Ball;
    }
	
	// Update is called once per frame
	private void Update ()
    {
        if (bFollw)
        {
            // Follows only the ball's height, staying 8.2 units below it with x and z pinned to
            // zero.
            transform.position = new Vector3(0, hexa.transform.position.y - 8.2f, 0);
        }
    }
}
