/*
 * Moves this object back and forth between its start and MovePosition at 15 units per second,
 * because Start overwrites speed.
 */
using UnityEngine;

public class MovingCloud : MonoBehaviour
{
	public float speed;
	public Transform MovePosition;
	private Vector3 StartPosition, EndPosition;
	private bool OnTheMove;
	void Start()
	{
		this.speed = 15;
		StartPosition = transform.position;
		EndPosition = MovePosition.position;
	}

	void FixedUpdate()
	{
		// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so each step is speed
		// times that interval.
		float step = speed * Time.deltaTime;
		if (OnTheMove == false)
		{
			transform.position = Vector3.MoveTowards(transform.position, EndPosition, step);
		}
		else
		{
			transform.position = Vector3.MoveTowards(transform.position, StartPosition, step);
		}
		if ((transform.position.x == EndPosition.x && transform.position.y == EndPosition.y) && OnTheMove == false)
		{
			OnTheMove = true;
		}
		else if ((transform.position.x == StartPosition.x && transform.position.y == StartPosition.y) && OnTheMove == true)
		{
			OnTheMove = false;
		}
	}
}
