using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shortest walk over a set of TransNodes, each of which lists the nodes it connects to.
/// </summary>
public static class SearchPathUtil
{
	public class Result
	{
		// 開始ノードを除き、目的ノードまでの順路. Empty when start is the goal or the goal cannot be reached.
		public List<TransNode> path = new List<TransNode>();
		// 順路の長さ. float.MaxValue when the goal cannot be reached.
		public float cost;
	}

	/// <summary>
	/// A* from nodes[start] to nodes[goal], by the distance between node positions. Only connections to nodes in the
	/// list are followed.
	/// </summary>
	public static Result SearchPath_AStar(List<TransNode> nodes, int start, int goal)
	{
		Result result = new Result();
		TransNode goalNode = nodes[goal];
		Dictionary<TransNode, float> costs = new Dictionary<TransNode, float>();
		Dictionary<TransNode, TransNode> from = new Dictionary<TransNode, TransNode>();
		HashSet<TransNode> closed = new HashSet<TransNode>();
		List<TransNode> open = new List<TransNode>();
		costs[nodes[start]] = 0.0f;
		open.Add(nodes[start]);
		while (open.Count > 0)
		{
			// The open node with the least cost plus straight distance to the goal goes next.
			TransNode current = open[0];
			foreach (TransNode node in open)
			{
				if (costs[node] + Vector3.Distance(node.Position, goalNode.Position) < costs[current] + Vector3.Distance(current.Position, goalNode.Position))
				{
					current = node;
				}
			}
			if (current == goalNode)
			{
				result.cost = costs[current];
				for (TransNode node = current; from.ContainsKey(node); node = from[node])
				{
					result.path.Insert(0, node);
				}
				return result;
			}
			open.Remove(current);
			closed.Add(current);
			foreach (TransNode next in current.connectNodes)
			{
				if (next == null || closed.Contains(next) || !nodes.Contains(next))
				{
					continue;
				}
				float cost = costs[current] + Vector3.Distance(current.Position, next.Position);
				float known;
				if (costs.TryGetValue(next, out known) && known <= cost)
				{
					continue;
				}
				costs[next] = cost;
				from[next] = current;
				if (!open.Contains(next))
				{
					open.Add(next);
				}
			}
		}
		result.cost = float.MaxValue;
		return result;
	}
}
