using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// PathGrid and the engine stand-in keep static state: tests run one at a time, each on an emptied scene.
public abstract class SceneTest
{
	protected SceneTest()
	{
		Engine.Clear();
	}

	protected static (int x, int z) Cell(Vector3 position) => ((int)Math.Round(position.x), (int)Math.Round(position.z));

	protected static HashSet<(int x, int z)> Cells(string tag)
	{
		return GameObject.FindGameObjectsWithTag(tag).Select(obj => Cell(obj.transform.position)).ToHashSet();
	}

	// Steps from one floor cell to the next, 4-connected, as PathGrid's wave runs.
	protected static Dictionary<(int x, int z), int> Distances(HashSet<(int x, int z)> floor, (int x, int z) from)
	{
		Dictionary<(int x, int z), int> steps = new Dictionary<(int x, int z), int> { [from] = 0 };
		Queue<(int x, int z)> queue = new Queue<(int x, int z)>(new[] { from });
		while (queue.Count > 0)
		{
			(int x, int z) cell = queue.Dequeue();
			foreach ((int x, int z) next in new[] { (cell.x + 1, cell.z), (cell.x - 1, cell.z), (cell.x, cell.z + 1), (cell.x, cell.z - 1) })
			{
				if (floor.Contains(next) && !steps.ContainsKey(next))
				{
					steps[next] = steps[cell] + 1;
					queue.Enqueue(next);
				}
			}
		}
		return steps;
	}

	// A copy of the example's tile prefab laid as a Ground tile at (x, 0, z).
	protected static GameObject Lay(GameObject tile, int x, int z)
	{
		GameObject copy = (GameObject)UnityEngine.Object.Instantiate(tile);
		copy.transform.position = new Vector3(x, 0, z);
		copy.tag = "Ground";
		return copy;
	}
}
