// The host's part: builds the scene that the Unity editor would hold, runs its frames, and plays it
// on typed steps in the console.
using System;
using System.Linq;
using UnityEngine;

public class Game
{
	public const float DeltaTime = 0.25f;
	// Frames after a step's key frame: enough for the player (MoveSpeed 1) to finish a diagonal step.
	public const int StepFrames = 6;

	public AroundCastle Level;
	public Player Player;
	public EnemyGenerator Generator;

	// dotnet run --project example [seed]; each typed line is one step (w, a, s, d, two for a diagonal).
	public static void Main(string[] args)
	{
		if (args.Length > 0)
		{
			UnityEngine.Random.InitState(int.Parse(args[0]));
		}
		Game game = Build();
		Engine.Frame();
		Console.WriteLine(game.Map());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Step(line);
			Console.WriteLine(game.Map());
		}
	}

	public static Game Build()
	{
		Time.deltaTime = DeltaTime;
		Game game = new Game();
		game.Level = new GameObject().AddComponent<AroundCastle>();
		game.Level.LevelSize = 40;
		game.Level.monelPlane = Tile();
		game.Level.Ground = new Material();
		game.Level.Wall = new Material();
		game.Player = new GameObject().AddComponent<Player>();
		game.Player.PlayerModel = Model(game.Player.gameObject);
		Grid(game.Player.transform);
		game.Generator = new GameObject().AddComponent<EnemyGenerator>();
		game.Generator.Count = 3;
		game.Generator.randomRange = 8;
		game.Generator.Enemy = EnemyPrefab();
		return game;
	}

	// The level's tile prefab: a box collider and a renderer.
	public static GameObject Tile()
	{
		GameObject tile = new GameObject(true);
		tile.AddComponent<BoxCollider>();
		tile.AddComponent<Renderer>();
		return tile;
	}

	public static GameObject EnemyPrefab()
	{
		GameObject enemy = new GameObject(true) { tag = "Enemy" };
		enemy.AddComponent<Enemy>().PlayerModel = Model(enemy);
		return enemy;
	}

	// One grid cell is one tile.
	public static PathGrid Grid(Transform target)
	{
		PathGrid grid = new GameObject().AddComponent<PathGrid>();
		grid.Target = target;
		grid.Wight = 40;
		grid.Lenght = 40;
		grid.StepGrid = 1;
		return grid;
	}

	static GameObject Model(GameObject owner)
	{
		GameObject model = new GameObject(owner.prefab);
		model.transform.parent = owner.transform;
		return model;
	}

	// Holds the line's keys for one frame, then runs frames until the step is done.
	public static void Step(string keys)
	{
		foreach (char key in keys.ToUpperInvariant().Where(key => "ADSW".Contains(key)))
		{
			Input.held.Add(Enum.Parse<KeyCode>(key.ToString()));
		}
		Engine.Frame();
		Input.held.Clear();
		for (int i = 0; i < StepFrames; i++)
		{
			Engine.Frame();
		}
	}

	// North at the top: '#' a wall tile, '.' a floor tile, 'P' the player, 'E' an enemy.
	public string Map()
	{
		const string marks = " .#EP";
		int size = Level.LevelSize;
		char[][] rows = Enumerable.Range(0, size).Select(row => new string(' ', size).ToCharArray()).ToArray();
		foreach (GameObject obj in Engine.live)
		{
			char mark = obj == Player.gameObject ? 'P' : obj.tag == "Enemy" ? 'E' : obj.tag == "Wall" ? '#' : obj.tag == "Ground" ? '.' : ' ';
			int x = (int)Math.Round(obj.transform.position.x) + size / 2;
			int row = size / 2 - 1 - (int)Math.Round(obj.transform.position.z);
			if (x >= 0 && x < size && row >= 0 && row < size && marks.IndexOf(mark) > marks.IndexOf(rows[row][x]))
			{
				rows[row][x] = mark;
			}
		}
		return string.Join("\n", rows.Select(row => new string(row))) + "\n";
	}
}
