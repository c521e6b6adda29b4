/*
 * Moves the player one grid unit per step from WASD, taking a new step only after the last has
 * fully arrived. A step is kept only if a downward ray above the target cell, ignoring layers 8
 * and 10, hits something. The first Update snaps onto the nearest Ground tile, so tiles must exist
 * by then.
 */
using UnityEngine;

public class Player : MonoBehaviour {

	public GameObject PlayerModel;
	
	Vector3 destination;
	bool animated;
	public float MoveSpeed = 1;
	
	bool setpos;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (!setpos)
		{
			SnapToGround();
		}
		Vector3 Delta = destination-transform.position;
		// Lerp clamps its factor to 1, so a frame moves deltaTime*MoveSpeed units, at most one;
		// overshoot snaps exactly onto destination.
		Vector3 nextMoveOn = Vector3.Lerp(new Vector3(0,0,0), Delta.normalized, Time.deltaTime*MoveSpeed);
		if (nextMoveOn.sqrMagnitude > Delta.sqrMagnitude)
		{
			transform.position = destination;
		}
		else
		{
			transform.position = transform.position+nextMoveOn;
		}
		
		if (Delta.sqrMagnitude > 0)
		{
			// Heading from +Z, signed toward +X, plus 90 and wrapped; moving along +X gives 180.
			float a = Vector3.Angle(Vector3.forward, Delta);
			if (Vector3.Dot(Delta, Vector3.right)<0)
			{
				a = -a;
			}
			a+= 90;
			if (a > 180)
			{
				a-=360;
			}
			if (a < -180)
			{
				a+= 360;
			}
			PlayerModel.transform.localRotation = Quaternion.AngleAxis(a,Vector3.up)*Quaternion.AngleAxis(90,Vector3.left);
		}
		animated = destination != transform.position;
		if (animated)
			return;
		
		Vector3 nextPos = transform.position;
		
		if (Input.GetKey(KeyCode.D))
		{
			// Rays start from nextPos as already changed, so D with W takes the diagonal and D
			// with A cancels.
			Ray ray = new Ray(nextPos + new Vector3(1, 10, 0), Vector3.down);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 100, ~(1 << 8 | 1 << 10)))
			{
				nextPos+=new Vector3(1, 0, 0);
			}
		}
		if (Input.GetKey(KeyCode.A))
		{
			Ray ray = new Ray(nextPos + new Vector3(-1, 10, 0), Vector3.down);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 100, ~(1 << 8 | 1 << 10)))
			{
				nextPos+=new Vector3(-1, 0, 0);
			}
		}
		
		if (Input.GetKey(KeyCode.W))
		{
			Ray ray = new Ray(nextPos + new Vector3(0,10, 1), Vector3.down);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 100, ~(1 << 8 | 1 << 10)))
			{
				nextPos+=new Vector3(0,0, 1);
			}
		}
		if (Input.GetKey(KeyCode.S))
		{
			Ray ray = new Ray(nextPos + new Vector3(0,10, -1), Vector3.down);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 100, ~(1 << 8 | 1 << 10)))
			{
				nextPos+=new Vector3(0, 0, -1);
			}
		}
		
		destination = nextPos;
	}
	
	/// <summary>
	/// Same nearest-tile search as in EnemyGenerator: moves onto the nearest Ground tile, the first
	/// one included.
	/// </summary>
	void SnapToGround()
	{
		setpos = true;
		GameObject[] grounds = GameObject.FindGameObjectsWithTag("Ground");
		int x = 0, y = 0;
		// Needs at least one Ground tile.
		Vector3 delta = grounds[0].transform.position - transform.position;
		float minDist = float.MaxValue;
		for (int i = 0; i < grounds.Length; i++)
		{
			delta = grounds[i].transform.position - transform.position;
			if (delta.sqrMagnitude < minDist)
			{
				minDist = delta.sqrMagnitude;
				x = (int)Mathf.Floor(grounds[i].transform.position.x);
				y = (int)Mathf.Floor(grounds[i].transform.position.z);
			}
		}
		
		transform.position = new Vector3(x, 0.1f, y);
		destination = transform.position;
	}
}
