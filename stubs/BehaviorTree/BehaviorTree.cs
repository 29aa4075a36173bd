// Stand-in for the BehaviorTree library: Root, Selector, weighted ProbabilitySelector, Conditional and BehaviorAction nodes.
using System;
using System.Collections.Generic;

namespace BehaviorTree
{
	public enum ReturnCode
	{
		Failure,
		Success,
	}

	public abstract class Node
	{
		public abstract ReturnCode Behave();
	}

	public class Root : Node
	{
		Node child;

		public void SetChild(Node node)
		{
			child = node;
		}

		public override ReturnCode Behave()
		{
			return child != null ? child.Behave() : ReturnCode.Failure;
		}
	}

	public class Selector : Node
	{
		readonly List<Node> children = new List<Node>();

		public void AddChild(Node node)
		{
			children.Add(node);
		}

		public override ReturnCode Behave()
		{
			foreach (Node node in children) {
				ReturnCode code = node != null ? node.Behave() : ReturnCode.Failure;
				if (code != ReturnCode.Failure) {
					return code;
				}
			}
			return ReturnCode.Failure;
		}
	}

	public class ProbabilitySelector : Node
	{
		readonly List<Node> children = new List<Node>();
		readonly List<int> weights = new List<int>();

		public void AddChild(Node node, int weight)
		{
			children.Add(node);
			weights.Add(Math.Max(weight, 0));
		}

		// Picks children at random by weight; a child that fails is left out and the pick is made again.
		public override ReturnCode Behave()
		{
			var left = new List<int>();
			for (int i = 0; i < children.Count; i++) {
				if (weights[i] > 0 && children[i] != null) {
					left.Add(i);
				}
			}
			while (left.Count > 0) {
				int total = 0;
				foreach (int i in left) {
					total += weights[i];
				}
				int roll = UnityEngine.Random.Range(0, total);
				int picked = left[left.Count - 1];
				foreach (int i in left) {
					if (roll < weights[i]) {
						picked = i;
						break;
					}
					roll -= weights[i];
				}
				ReturnCode code = children[picked].Behave();
				if (code != ReturnCode.Failure) {
					return code;
				}
				left.Remove(picked);
			}
			return ReturnCode.Failure;
		}
	}

	public class Conditional : Node
	{
		readonly Func<bool> condition;
		Node child;

		public Conditional(Func<bool> condition)
		{
			this.condition = condition;
		}

		public void SetChild(Node node)
		{
			child = node;
		}

		public override ReturnCode Behave()
		{
			if (!condition()) {
				return ReturnCode.Failure;
			}
			return child != null ? child.Behave() : ReturnCode.Success;
		}
	}

	public class BehaviorAction : Node
	{
		readonly Func<ReturnCode> action;

		public BehaviorAction(Func<ReturnCode> action)
		{
			this.action = action;
		}

		public override ReturnCode Behave()
		{
			return action();
		}
	}
}
