/*
 * Builds the example's scene from a fixed seed, runs its first frame, and checks the result by
 * reading tags, positions and the console map. Each test starts on a scene that SceneTest's
 * constructor has emptied. Start must seed Random before Build, because AddComponent already sends
 * Awake to each new script.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's jobs on the example's own scene.
public class GameTests : SceneTest
{
	// A level where the player can walk east, then step back west and north, and where one enemy
	// stands exactly See (4) steps from the player and the others farther.
	const int Seed = 48;

	/// <summary>
	/// Returns a scene where every script present has had its Awake, Start and one Update.
	/// </summary>
	static Game Start()
	{
		// Seeding after Build would miss any random draw made in Awake, and the level would no
		// longer match the cases the Seed comment promises.
		UnityEngine.Random.InitState(Seed);
		Game game = Game.Build();
		// Objects made during this frame get their own Start only on the next one.
		Engine.Frame();
		return game;
	}

	[Fact]
	public void LevelIsOneFloorRegionRingedByWalls()
	{
		Game game = Start();
		GameObject[] grounds = GameObject.FindGameObjectsWithTag("Ground");
		HashSet<(int x, int z)> floor = Cells("Ground");
		// Cells merges tiles that round to the same cell, so equal counts mean no two Ground tiles
		// share a cell.
		Assert.Equal(grounds.Length, floor.Count);
		Assert.All(grounds, tile =>
		{
			(int x, int z) = Cell(tile.transform.position);
			Assert.Equal(new Vector3(x, 0, z), tile.transform.position);
			// A 40-wide level centred on the origin spans -20 to 19 on each axis.
			Assert.InRange(x, -20, 19);
			Assert.InRange(z, -20, 19);
			Assert.Same(game.Level.Ground, tile.renderer.material);
		});
		// If CleanSpace were 0.4, the floor would need at least 0.6 × 1600 = 960 cells.
		Assert.True(floor.Count >= (1 - game.Level.CleanSpace) * 40 * 40);
		// A walk from any one floor cell reaching every floor cell proves the floor is a single
		// 4-connected region.
		Assert.Equal(floor.Count, Distances(floor, floor.First()).Count);

		GameObject[] walls = GameObject.FindGameObjectsWithTag("Wall");
		Assert.All(walls, wall => Assert.Equal(10, wall.layer));
		// Expected walls: each non-floor cell inside the square with a floor cell among its 8
		// neighbours, diagonals included.
		HashSet<(int x, int z)> touching = new HashSet<(int x, int z)>();
		for (int x = -20; x < 20; x++)
		{
			for (int z = -20; z < 20; z++)
			{
				if (!floor.Contains((x, z)) && floor.Any(cell => Math.Abs(cell.x - x) <= 1 && Math.Abs(cell.z - z) <= 1))
				{
					touching.Add((x, z));
				}
			}
		}
		// Equal counts together with equal sets also rule out stacked walls and walls outside the
		// square.
		Assert.Equal(touching.Count, walls.Length);
		Assert.True(touching.SetEquals(Cells("Wall")));
	}

	[Fact]
	public void PlayerStepsOneTileOntoFloorAndNotIntoAWall()
	{
		Game game = Start();
		HashSet<(int x, int z)> floor = Cells("Ground");
		Transform player = game.Player.transform;
		float nearest = GameObject.FindGameObjectsWithTag("Ground").Min(tile => tile.transform.position.sqrMagnitude);
		Assert.Equal(0.1f, player.position.y);
		Assert.Contains(Cell(player.position), floor);
		// The player stands 0.1 above a floor tile whose squared distance from the origin equals
		// the smallest one; ties are allowed.
		Assert.Equal(nearest, (player.position - new Vector3(0, 0.1f, 0)).sqrMagnitude);

		(int x, int z) start = Cell(player.position);
		bool open = true;
		// Walks east until the cell ahead is not floor; that last step must leave the player where
		// it was.
		while (open)
		{
			(int x, int z) = Cell(player.position);
			open = floor.Contains((x + 1, z));
			Game.Step("d");
			Assert.Equal(new Vector3(open ? x + 1 : x, 0.1f, z), player.position);
		}
		Assert.NotEqual(start, Cell(player.position));
		// b's turn comes first: 90 degrees about left, then 180 about up.
		Quaternion east = Quaternion.AngleAxis(180, Vector3.up) * Quaternion.AngleAxis(90, Vector3.left);
		Assert.Equal(east, game.Player.PlayerModel.transform.localRotation);

		(int x, int z) end = Cell(player.position);
		Assert.Contains((end.x - 1, end.z + 1), floor);
		// Both keys are held in the same frame, making one diagonal step north-west.
		Game.Step("wa");
		Assert.Equal(new Vector3(end.x - 1, 0.1f, end.z + 1), player.position);
	}

	[Fact]
	public void EnemiesAppearOnFloorNearTheGenerator()
	{
		Game game = Start();
		HashSet<(int x, int z)> floor = Cells("Ground");
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		Assert.Equal(game.Generator.Count, enemies.Length);
		Assert.All(enemies, enemy =>
		{
			(int x, int z) = Cell(enemy.transform.position);
			Assert.Contains((x, z), floor);
			Assert.Equal(new Vector3(x, 0.1f, z), enemy.transform.position);
			// The generator's object is never moved from the origin, so its range is checked
			// against zero: within 16 for randomRange 8.
			Assert.InRange(Math.Abs(x), 0, 2 * game.Generator.randomRange);
			Assert.InRange(Math.Abs(z), 0, 2 * game.Generator.randomRange);
		});
	}

	[Fact]
	public void EnemyWithinSeeWalksTileByTileToThePlayerAndAFartherOneStays()
	{
		Game game = Start();
		HashSet<(int x, int z)> floor = Cells("Ground");
		Vector3 player = game.Player.transform.position;
		Dictionary<(int x, int z), int> steps = Distances(floor, Cell(player));
		// With seed 48, enemies fall on both sides of the 4-step limit.
		ILookup<bool, GameObject> near = GameObject.FindGameObjectsWithTag("Enemy").ToLookup(enemy => steps[Cell(enemy.transform.position)] <= 4);
		Assert.NotEmpty(near[true]);
		Assert.NotEmpty(near[false]);
		Dictionary<GameObject, Vector3> last = GameObject.FindGameObjectsWithTag("Enemy").ToDictionary(enemy => enemy, enemy => enemy.transform.position);

		for (int frame = 0; frame < 20; frame++)
		{
			Engine.Frame();
			foreach (GameObject enemy in near[true])
			{
				Vector3 position = enemy.transform.position;
				// Only whole-cell positions are checked. From one to the next, an enemy must land
				// on floor and move at most one tile on each axis.
				if (position.x == Math.Round(position.x) && position.z == Math.Round(position.z))
				{
					Assert.Contains(Cell(position), floor);
					Assert.InRange(Math.Abs(position.x - last[enemy].x), 0, 1);
					Assert.InRange(Math.Abs(position.z - last[enemy].z), 0, 1);
					last[enemy] = position;
				}
			}
		}
		Assert.All(near[true], enemy => Assert.Equal(player, enemy.transform.position));
		// A far enemy's entry in last is never updated, so this holds only if it never moved.
		Assert.All(near[false], enemy => Assert.Equal(last[enemy], enemy.transform.position));
	}

	[Fact]
	public void ConsoleGamePrintsTheLevelAfterEachTypedLine()
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		// There is one step "d" and one empty step. With the first map, Main prints three maps.
		Console.SetIn(new StringReader("d\n\n"));
		Console.SetOut(output);
		try
		{
			Game.Main(new[] { Seed.ToString() });
		}
		finally
		{
			Console.SetOut(console);
		}
		// Every map row is 40 characters and never empty, so blank lines occur only between maps.
		string[] maps = output.ToString().Split("\n\n", StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(3, maps.Length);
		// Without newlines, a row holds 40 characters, so a move of one column east raises P's
		// index by one.
		int[] players = maps.Select(map => map.Replace("\n", "").IndexOf('P')).ToArray();
		// 40 rows of 40 characters with 39 newlines between them gives 1639.
		Assert.All(maps, map => Assert.Equal(40 * 40 + 39, map.TrimEnd('\n').Length));
		Assert.All(maps, map => Assert.Single(map, 'P'));
		Assert.Equal(players[0] + 1, players[1]);
		// An empty line holds no keys, so the player stays put.
		Assert.Equal(players[1], players[2]);
	}

	[Fact]
	public void PlayerAndEnemyTakeTheFirstGroundTileWhenItIsNearest()
	{
		GameObject tile = Game.Tile();
		// Squared distances from the origin: 5, 50 and 52, so the first tile laid is also the
		// nearest.
		Lay(tile, 2, 1);
		Lay(tile, 5, 5);
		Lay(tile, -4, 6);
		Player player = new GameObject().AddComponent<Player>();
		player.PlayerModel = new GameObject();
		EnemyGenerator generator = new GameObject().AddComponent<EnemyGenerator>();
		generator.Enemy = Game.EnemyPrefab();
		Engine.Frame();
		Vector3 first = new Vector3(2, 0.1f, 1);
		Assert.Equal(first, player.transform.position);
		Assert.Equal(first, GameObject.FindGameObjectsWithTag("Enemy").Single().transform.position);
	}
}
