/*
 * Builds a random dungeon on a LevelSize by LevelSize grid from Start: rooms are stamped into
 * Matrix until the filled share would pass 1 - CleanSpace, tunnels then join separate room groups,
 * and walls go on empty cells next to floor. In Matrix, 1 marks floor and 0 empty. The steps run
 * in this order because tunnels read the rooms and walls read both. Each floor or wall cell
 * becomes a copy of monelPlane under this object, offset by Center.
 */
using UnityEngine;
using System.Collections;

public class AroundCastle : MonoBehaviour {

	public Material Ground;
	public Material Wall;
	public GameObject monelPlane;
	
	public int LevelSize = 40;
	public int RoomSizeMin = 3;
	public int RoomSizeMax = 5;
	public float CleanSpace = 0.4f;
	
	private float space;
	private int[] Matrix;
	
	private int[] MatrixP;
	// Use this for initialization
	void Start () {
		Matrix = new int[LevelSize*LevelSize];
		for (int i = 0; i < LevelSize * LevelSize; i++)
		{
			Matrix[i] = 0;
		}
		space = 1;
		RoomGenerator();
		TunnelGenerator();
		WallGenerator();
	}
	
	Vector3 Center()
	{
		return new Vector3(LevelSize*0.5f, 0, LevelSize*0.5f);
	}
	
	void RoomGenerator()
	{
		while (true)
		{
			// Integer Random.Range excludes its upper bound, so sides run from RoomSizeMin to
			// RoomSizeMax - 1 (3 or 4 by default), and the corner range keeps rooms inside the
			// grid. A fully overlapping room adds 0 and the loop goes on; the room that ends the
			// loop is still built.
			int height = UnityEngine.Random.Range(RoomSizeMin, RoomSizeMax);
			int width = UnityEngine.Random.Range(RoomSizeMin, RoomSizeMax);
			float room = CreateRoom(UnityEngine.Random.Range(0, LevelSize - width), UnityEngine.Random.Range(0, LevelSize - height), width, height);
			if (space - room < CleanSpace)
				return;
			space -= room;
		}
	}
	
	bool TestRoom(int x, int y, int Width, int Height)
	{
		for (int yy = y; yy < y + Height; yy++)
		{
			for (int xx = x; xx < x + Width; xx++)
			{
				if (Matrix[xx + yy * LevelSize] != 0)
				{
					return false;
				}
			}
		}
		
		return true;
	}
	
	GameObject CreateDot(int x, int y)
	{
		if (Matrix[x + y * LevelSize] != 0)
		{
			return null;
		}
		Matrix[x + y * LevelSize] = 1;
		GameObject obj = (GameObject)Instantiate(monelPlane);
		obj.transform.parent = transform;
		obj.transform.position = new Vector3(x, 0, y)-Center();
		obj.renderer.material = Ground;
		obj.tag = "Ground";
		
		return obj;
	}
	
	GameObject CreateWall(int x, int y)
	{
		if (Matrix[x + y * LevelSize] != 0)
		{
			return null;
		}
		GameObject obj = (GameObject)Instantiate(monelPlane);
		obj.transform.parent = transform;
		obj.transform.position = new Vector3(x, 0, y)-Center();
		obj.renderer.material = Wall;
		obj.tag = "Wall";
		// Walls stay 0 in Matrix, and layer 10 is skipped by Player's downward rays, so a
		// wall-only cell refuses a step.
		obj.layer = 10;
		return obj;
	}
	
	float CreateRoom(int x, int y, int Width, int Height)
	{
		// Only newly filled cells count, each 1/(LevelSize²); with 40, a 4x3 room on empty cells
		// returns 12/1600 = 0.0075.
		float cellShare = 1f/(LevelSize*LevelSize);
		float added = 0f;
		for (int yy = y; yy < y + Height; yy++)
		{
			for (int xx = x; xx < x + Width; xx++)
			{
				if (Matrix[xx + yy * LevelSize] == 0)
				{
					added+= cellShare;
					CreateDot(xx, yy);
				}
			}
		}
		return added;
	}
	
	void TunnelGenerator()
	{
		MatrixP = new int[LevelSize*LevelSize];
		ArrayList lst = TestParts();
		// Each pass joins two distinct random groups, then relabels from scratch, ending when one
		// group remains.
		while (lst.Count > 1)
		{
			int a = UnityEngine.Random.Range(0, lst.Count);
			
			int b = a;
			while (b == a)
			{
				b = UnityEngine.Random.Range(0, lst.Count);
			}
			
			BuildTunnelNear((int)lst[a], (int)lst[b]);
			
			lst = TestParts();
		}
	}
	
	void BuildTunnelNear(int fr, int to)
	{
		int fry = 0, frx = 0;
		int toy = 0, tox = 0;
		
		int i;
		// Uses the last cell in index order with each label, then draws an L along row toy from
		// tox toward frx and down column frx toward fry; each leg stops one short, and CreateDot
		// skips existing floor.
		for  (i = 0; i < MatrixP.Length; i++)
		{
			if (MatrixP[i] == fr)
			{
				fry = i/LevelSize;
				frx = i-fry*LevelSize;
			}
		}
		for  (i = 0; i < MatrixP.Length; i++)
		{
			if (MatrixP[i] == to)
			{
				toy = i/LevelSize;
				tox = i-toy*LevelSize;
			}
		}
		
		int dx = 1;
		if (frx < tox)
			dx = -1;
		for (int x = tox; x != frx; x+= dx)
		{
			CreateDot(x, toy);
		}
		dx = 1;
		if (fry < toy)
			dx = -1;
		for (int y = toy; y != fry; y+= dx)
		{
			CreateDot(frx, y);
		}
	}
	
	int[] Relabel(int[] matrix, int val, int to)
	{
		for (int i = 0; i < matrix.Length; i++)
		{
			if (matrix[i] == val)
			{
				matrix[i] = to;
			}
		}
		
		
		return matrix;
	}
	
	
	ArrayList TestParts()
	{
		int cnt = 0;
		int i;
		for (i = 0; i < MatrixP.Length; i++)
		{
			MatrixP[i] = 0;
		}
		
		ArrayList lst = new ArrayList();
		// Raster 4-way labelling: a floor cell takes its left or upper neighbour's label, or a new
		// one; when both differ, the upper label is rewritten to the left across MatrixP and
		// dropped from lst, leaving one label per group.
		for (i = 0; i < LevelSize; i++)
		{
			for (int j = 0; j < LevelSize; j++)
			{
				if (Matrix[j+i*LevelSize] !=0)
				{
					int x = 0, y = 0;
					if (j > 0)
					{
						x = MatrixP[j-1 + i*LevelSize];
					}
					if (i > 0)
					{
						y = MatrixP[j + (i-1)*LevelSize];
					}
					
					if (x != 0 && y != 0)
					{
						if (x != y)
						{
							MatrixP = Relabel(MatrixP, y, x);
							lst.Remove(y);
							y = x;
						}
					}
					
					if (x != 0)
					{
						MatrixP[j+i*LevelSize] = x;
					}
					else if (y != 0)
					{
						MatrixP[j+i*LevelSize] = y;
					}
					else
					{
						cnt++;
						lst.Add(cnt);
						MatrixP[j+i*LevelSize] = cnt;
					}
					
					
				}
			}
		}
		
		return lst;
	}
	
	void WallGenerator()
	{
		for (int y = 0; y < LevelSize; y++)
		{
			for (int x = 0; x < LevelSize; x++)
			{
				// Any of eight floor neighbours makes a wall; walls leave Matrix at 0, so they
				// never spawn more walls.
				if (Matrix[x + y * LevelSize] == 0)
				{
					bool isWall = false;
					
					if (x < LevelSize - 1 && Matrix[x + 1 + y * LevelSize] != 0)
					{
						isWall = true;
					}
					if (x > 0 && Matrix[x - 1 + y * LevelSize] != 0)
					{
						isWall = true;
					}
					if (y < LevelSize - 1 && Matrix[x + (y + 1) * LevelSize] != 0)
					{
						isWall = true;
					}
					if (y > 0 && Matrix[x + (y - 1) * LevelSize] != 0)
					{
						isWall = true;
					}
					
					
					
					if (x < LevelSize - 1 && y < LevelSize - 1 && Matrix[x + 1 + (y + 1) * LevelSize] != 0)
					{
						isWall = true;
					}
					if (x > 0 && y < LevelSize - 1 && Matrix[x - 1 + (y + 1) * LevelSize] != 0)
					{
						isWall = true;
					}
					if (x < LevelSize - 1 && y > 0 && Matrix[x + 1 + (y - 1) * LevelSize] != 0)
					{
						isWall = true;
					}
					if (x > 0 && y > 0 && Matrix[x - 1 + (y - 1) * LevelSize] != 0)
					{
						isWall = true;
					}
					
					
					
					if (isWall)
					{
						CreateWall(x, y);
					}
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
