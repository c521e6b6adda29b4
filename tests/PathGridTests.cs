/*
 * Lays small floors of Ground tiles by hand, aims PathGrid at one of them through Game.Grid, runs
 * a frame, and then calls its static methods. These cover walking and flight directions, the lock
 * test, path length and gizmo shading, each checked against tiles whose layout fixes the answer.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// PathGrid's calls on a small floor laid by hand, with PathGrid set as the example sets it.
public class PathGridTests : SceneTest
{
	// Lays rows of Ground tiles, (first x, last x, z) each, and aims PathGrid at the tile at (targetX, 0).
	static PathGrid Floor(int targetX, params (int from, int to, int z)[] rows)
	{
		GameObject tile = Game.Tile();
		// Stays null if no row covers (targetX, 0).
		GameObject target = null;
		foreach ((int from, int to, int z) in rows)
		{
			for (int x = from; x <= to; x++)
			{
				GameObject laid = Lay(tile, x, z);
				if (x == targetX && z == 0)
				{
					target = laid;
				}
			}
		}
		return Game.Grid(target.transform);
	}

	[Fact]
	public void FlightGoesStraightOverALayer9BlockThatTheWalkingPathGoesAround()
	{
		// A 5-by-2 floor at x 0..4, z 0..1, aimed at (4, 0).
		Floor(4, (0, 4, 0), (0, 4, 1));
		GameObject block = new GameObject { layer = 9 };
		block.AddComponent<BoxCollider>();
		// One unit above tile (2, 0), so its box spans y 0.5 to 1.5 and covers the flight height
		// used below.
		block.transform.position = new Vector3(2, 1, 0);
		Engine.Frame();

		Vector3 point = new Vector3(1, 0.5f, 0);
		Vector3 walk = PathGrid.PathDir(point);
		// Walking heads north-east, onto the z = 1 row, rather than straight east.
		Assert.True(walk.x > 0 && walk.z > 0);
		Assert.Equal(new Vector3(1, 0, 0), PathGrid.FilightDir(point));
		// Away from the flight point it heads back to it, unless that points away from the best neighbour.
		Assert.Equal(new Vector3(0, 0, -1), PathGrid.FilightDir(new Vector3(1, 0.5f, 0.25f)));
		Assert.Equal(new Vector3(1, 0, 0), PathGrid.FilightDir(new Vector3(1.25f, 0.5f, 0)));
	}

	[Fact]
	public void TestLockIsTrueOnlyForTheOneCorridorBetweenAnEnemyAndTheTarget()
	{
		// Row z = 0 runs 0..5 and row z = 1 runs 2..4. Cell (1, 0) is the only link between the
		// enemy at (0, 0) and the rest, while (3, 0) can be bypassed through row z = 1.
		Floor(5, (0, 5, 0), (2, 4, 1));
		new GameObject { tag = "Enemy" }.transform.position = new Vector3(0, 0.1f, 0);
		Engine.Frame();
		Assert.False(PathGrid.TestLock(new Vector3(3, 0, 0)));
		Engine.Frame();
		Assert.True(PathGrid.TestLock(new Vector3(1, 0, 0)));
		Engine.Frame();
		// A cell off the floor is not locked.
		Assert.False(PathGrid.TestLock(new Vector3(30, 0, 0)));
	}

	[Fact]
	public void AGridAwayFromTheOriginLeadsAnEnemyOverTheSameTiles()
	{
		// Only the grid's object moves; the tiles stay at x 0..5, z 0.
		Floor(5, (0, 5, 0)).transform.position = new Vector3(3, 1, 2);
		GameObject enemy = (GameObject)UnityEngine.Object.Instantiate(Game.EnemyPrefab());
		enemy.transform.position = new Vector3(1, 0.1f, 0);
		// Engine.Clear leaves Time.deltaTime alone and Build is not called here, so it is set
		// explicitly.
		Time.deltaTime = Game.DeltaTime;
		Engine.Frame();
		// From (1, 0) to the target at (5, 0) is 4 tiles.
		Assert.Equal(4, PathGrid.GetLenght(enemy.transform.position));
		Assert.Equal(new Vector3(1, 0, 0), PathGrid.FilightDir(new Vector3(1, 0.5f, 0)));
		for (int i = 0; i < 10; i++)
		{
			Engine.Frame();
		}
		Assert.Equal(new Vector3(5, 0.1f, 0), enemy.transform.position);
		Engine.DrawGizmos();
		// Cells are still drawn at the tile positions, not shifted by the grid's own position.
		Assert.Contains(Gizmos.drawn, drawing => drawing.A == new Vector3(5, 0.5f, 0));
	}

	[Fact]
	public void GizmosShadeEachCellByItsWaveAndLineEachEnemyToItsNextTile()
	{
		Floor(5, (0, 5, 0));
		GameObject enemy = (GameObject)UnityEngine.Object.Instantiate(Game.EnemyPrefab());
		enemy.transform.position = new Vector3(2, 0.1f, 0);
		Engine.Frame();
		Engine.DrawGizmos();

		Drawing[] cubes = Gizmos.drawn.Where(drawing => drawing.Shape == "cube").ToArray();
		// A 40-by-40 grid at StepGrid 1 gives 1600 cells.
		Assert.Equal(40 * 40, cubes.Length);
		float[] row = Enumerable.Range(0, 6).Select(x => cubes.Single(cube => cube.A == new Vector3(x, 0.5f, 0)).Color.r).ToArray();
		Assert.Equal(cubes.Max(cube => cube.Color.r), row[5]);
		// The red shade rises strictly along the row toward the target.
		Assert.Equal(row.Distinct().OrderBy(r => r), row);
		// A cell off the floor is drawn at y 0 with no red.
		Assert.Equal(0, cubes.Single(cube => cube.A == new Vector3(0, 0, 5)).Color.r);
		Drawing line = Gizmos.drawn.Single(drawing => drawing.Shape == "line");
		Assert.Equal((new Vector3(2, 0.1f, 0), new Vector3(3, 0.1f, 0)), (line.A, line.B));
	}
}
