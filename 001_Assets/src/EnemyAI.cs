/*
 * Builds a behavior tree for one monster from a nested dictionary and uses it to pick the
 * monster's next action. The constructor wraps the dictionary in NodeInfo records. CreateNode
 * turns each record, by its type code, into a root, selector, weighted selector, condition or
 * action node, recursing into children. SelectAction runs the tree from the root, and whichever
 * action leaf runs stores its ActionData in CurrentAction, which is then returned.
 * HasSpecialAction is set during building when any condition tests anger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorTree;
using UnityEngine;
using UniRx;

/// <summary>
/// 敵のAI
/// </summary>
public class EnemyAI {
	public struct ActionData {
		public int Id { get; private set; }
		public bool IsSpecial { get; private set; }
		
		public ActionData(Dictionary<string, object> hash) : this() {
			// Values are unboxed directly, so "id" must hold a boxed int and "sp" a boxed bool, or
			// the cast throws.
			Id = (int)hash["id"];
			IsSpecial = (bool)hash["sp"];
		}
	}

	/// <summary>
	/// ハッシュから情報取るのが煩雑だったので専用の情報構造体にする
	/// </summary>
	private class NodeInfo {
		public NodeType Type;
		public Dictionary<string, object> ParameterMap;
		public List<NodeInfo> ChildNodeList;
		
		public NodeInfo(Dictionary<string, object> hash) {
			// The type code is unboxed as int, then cast to NodeType. "p" and "c" are optional and
			// stay null when absent.
			Type = (NodeType)(int)hash["t"];
			
			if (hash.ContainsKey("p")) {
				ParameterMap = (Dictionary<string, object>)hash["p"];
			}
			if (hash.ContainsKey("c")) {
				// Children convert recursively, so the whole subtree of records exists after
				// construction.
				ChildNodeList = ((List<object>)hash["c"]).Select(x => new NodeInfo((Dictionary<string, object>)x)).ToList();
			}
		}
	}
	
	/// <summary>
	/// 条件の種別
	/// </summary>
	private enum ConditionType {
		/// <summary>
		/// 指定数以上
		/// </summary>
		CurrentGreater = 1,
		
		/// <summary>
		/// 現在HP割合が指定値以下
		/// </summary>
		CurrentHpLessOrEqual = 2,

		/// <summary>
		/// 怒り状態
		/// </summary>
		Angry = 3,
	}
	
	/// <summary>
	/// JSONの構造をオブジェクト直列化する仕組みがRubyとUnityでだめだったので、ハッシュのキー群 
	/// </summary>
	private static class HashKey {
		/// <summary>
		/// ノードの種別
		/// </summary>
		public const string Type = "t";
		
		/// <summary>
		/// ノードのパラメター
		/// </summary>
		public const string Parameters = "p";
		
		/// <summary>
		/// 子ノードのリスト
		/// </summary>
		public const string ChildNodes = "c";
	}
	
	/// <summary>
	/// BehaviorTree上のノードの種別
	/// </summary>
	private enum NodeType {
		/// <summary>
		/// These are the numeric codes read from the "t" key.
		/// </summary>
		Root = 1,
		Selector = 100,
		ProbabilitySelector = 101,
		Conditional = 200,
		Action = 300,
	}

	public BattleMonsterUnit Unit { get; private set; }
	public ActionData CurrentAction { get; private set; }

	/// <summary>
	/// 完全な全ての情報を持つルート
	/// </summary>
	public Node Root { get; private set; }

	/// <summary>
	/// 怒り条件による特殊行動を持つ場合
	/// </summary>
	public bool HasSpecialAction { get; private set; }

	public EnemyAI(BattleMonsterUnit unit, Dictionary<string, object> aiHash) {
		Unit = unit;

		// The whole tree is built once here and reused by every SelectAction call.
		Root = CreateNode(new NodeInfo(aiHash));
	}
	
	public ActionData SelectAction() {
		Root.Behave();
		// If no action leaf runs, CurrentAction keeps the previous choice. On the first call that
		// is the default, with Id 0 and IsSpecial false.
		return CurrentAction;
	}

	private Node CreateNode(NodeInfo nodeInfo) {
		switch (nodeInfo.Type) {
			case NodeType.Selector:
				return CreateSelector(nodeInfo);
			case NodeType.ProbabilitySelector:
				return CreateProbabilitySelector(nodeInfo);
			case NodeType.Root:
				return CreateRoot(nodeInfo);
			case NodeType.Conditional:
				return CreateConditional(nodeInfo);
			case NodeType.Action:
				return CreateAction(nodeInfo);
		}
		// An unknown type code gives null, which the parent still adds as a child.
		return null;
	}

	private Root CreateRoot(NodeInfo nodeInfo) {
		var root = new Root();
		if (nodeInfo.ChildNodeList != null) {
			// Select is lazy, so only the first child node is built and any later entries are
			// ignored.
			var childNode = nodeInfo.ChildNodeList.Select(x => CreateNode(x)).First();
			root.SetChild(childNode);
		}
		return root;
	}
	
	private Selector CreateSelector(NodeInfo nodeInfo) {
		var node = new Selector();
		if (nodeInfo.ChildNodeList != null) {
			nodeInfo.ChildNodeList.ForEach(x => node.AddChild(CreateNode(x)));
		}
		return node;
	}
	
	private ProbabilitySelector CreateProbabilitySelector(NodeInfo nodeInfo) {
		var node = new ProbabilitySelector();

		// Weights pair with children by index, so "weights" needs at least one entry per child.
		// The "p" map must be present even when there are no children.
		var weightList = ((List<object>)nodeInfo.ParameterMap["weights"]).Select(x => (int)x).ToList();

		if (nodeInfo.ChildNodeList != null) {
			for (var index = 0; index < nodeInfo.ChildNodeList.Count; index++) {
				Node childNode = CreateNode(nodeInfo.ChildNodeList[index]);
				var weight = weightList[index];
				node.AddChild(childNode, weight);
			}
		}
		
		return node;
	}

	private Func<bool> CreateConditionalFunc(Dictionary<string, object> condition) {
		var type = (ConditionType)(int)condition["type"];
		var valueObject = condition["value"];

		Func<bool> conditionFunc = null;
		
		switch (type) {
			case ConditionType.CurrentHpLessOrEqual:
				// valueObject is unboxed to float each time the condition runs, so "value" must
				// hold a boxed float. With 0.3, this is true while CurrentHpRate is at most 0.3.
				conditionFunc = () => Unit.CurrentHpRate <= (float)valueObject;
				break;
			
			case ConditionType.Angry:
				// Set as a side effect of building, so any anger condition anywhere in the tree
				// turns it on.
				HasSpecialAction = true;
				conditionFunc = () => Unit.IsAngry;
				break;

			default:
				// CurrentGreater and unknown types are never true, so a Conditional holding one of
				// them never passes.
				conditionFunc = () => false;
				break;
		}

		return conditionFunc;
	}

	private Conditional CreateConditional(NodeInfo nodeInfo) {
		
		var conditions = (List<object>)nodeInfo.ParameterMap["conditions"];
		var conditionFuncs = conditions.Select(x => CreateConditionalFunc((Dictionary<string, object>)x)).ToList();
		
		// Every condition must hold, and an empty list counts as true.
		var condition = new Conditional(() => conditionFuncs.All(func => func()));
		
		if (nodeInfo.ChildNodeList != null) {
			var childNode = nodeInfo.ChildNodeList.Select(x => CreateNode(x)).First();
			condition.SetChild(childNode);
		}
		return condition;
	}
	
	private BehaviorAction CreateAction(NodeInfo nodeInfo) {
		var action = new ActionData(nodeInfo.ParameterMap);
		var behaviorAction = new BehaviorAction(() => {
			// Stores the chosen action for SelectAction to return and reports Success to the tree.
			CurrentAction = action;
			return BehaviorTree.ReturnCode.Success;
		});
		return behaviorAction;
	}
}
