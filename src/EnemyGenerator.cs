using UnityEngine;

/// <summary>
/// Spawns Count enemies once, on the first Update, so that the level's Ground tiles already exist.
/// </summary>
public class EnemyGenerator : MonoBehaviour {

	public GameObject Enemy;
	public int Count = 1;
	public int randomRange;
	bool Created;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (!Created)
		{
			Create();
		}
	}
	
	void Create()
	{
		Created = true;
		for (int i = 0; i < Count; i++)
		{
			GameObject obj = (GameObject)Instantiate(Enemy);
			Vector3 Position = new Vector3(UnityEngine.Random.Range(-randomRange, randomRange), 0.1f, UnityEngine.Random.Range(-randomRange, randomRange))+transform.position;
			obj.transform.position = SnapToGround(Position);
		}
	}
	
	/// <summary>
	/// Snaps a point to the nearest Ground tile, grounds[0] included. Needs at least one tile.
	/// </summary>
	Vector3 SnapToGround(Vector3 position)
	{
		GameObject[] grounds = GameObject.FindGameObjectsWithTag("Ground");
		int x = 0, y = 0;
		Vector3 delta = grounds[0].transform.position - position;
		float minDist = float.MaxValue;
		for (int i = 0; i < grounds.Length; i++)
		{
			delta = grounds[i].transform.position - position;
			if (delta.sqrMagnitude < minDist)
			{
				minDist = delta.sqrMagnitude;
				x = (int)Mathf.Floor(grounds[i].transform.position.x);
				y = (int)Mathf.Floor(grounds[i].transform.position.z);
			}
		}
		
		return new Vector3(x, 0.1f, y);
	}
}
