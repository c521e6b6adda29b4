using UnityEngine;

/// <summary>
/// Moves one tile at a time toward its destination, and only picks the next tile once it has fully arrived.
/// </summary>
public class Enemy : MonoBehaviour {

	public GameObject PlayerModel;
	
	Vector3 destination;
	bool animated;
	
	public float MoveSpeed = 2;
	public int See = 4;
	
	// Use this for initialization
	void Start () {
		destination = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 Delta = destination-transform.position;
		Vector3 nextMoveOn = Vector3.Lerp(new Vector3(0,0,0), Delta.normalized, Time.deltaTime*MoveSpeed);
		// Snaps to the target when this frame's step would overshoot, so the position reaches
		// destination exactly and the arrival test below can succeed.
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
			float a = Vector3.Angle(Vector3.forward, Delta);
			if (Vector3.Dot(Delta, Vector3.right)<0)
			{
				a = -a;
			}
			// Turns the signed angle from +Z into model yaw, then wraps it back into -180..180.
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
		
		// Chases only when the wave-level difference to the target is at most See; GetLenght
		// returns 0 off-grid or before a fill, which also counts as within range.
		if (See >= PathGrid.GetLenght(nextPos))
		{
			Delta = PathGrid.PathDir(nextPos);
			Delta.y = 0;
			// Each axis is cut to -1, 0 or 1, so a step is one tile, diagonal included.
			if (Delta.x != 0)
				Delta.x = Delta.x/Mathf.Abs(Delta.x);
			if (Delta.z != 0)
				Delta.z = Delta.z/Mathf.Abs(Delta.z);
			nextPos+=Delta;
		}
		destination = nextPos;
	}
	
	void OnDrawGizmos() {
		Gizmos.DrawLine(transform.position, destination);
	}
}
