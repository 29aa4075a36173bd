// Stand-in for Photon PUN: PhotonView RPCs (run at once on this client for targets that include it, sent to the room's other members,
// who run them on the view at the same place in their scenes), PunRPC, PhotonTargets, PhotonMessageInfo, PhotonStream.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (target == PhotonTargets.All) {
			Execute(methodName, parameters, PhotonNetwork.player);
		}
		if (PhotonNetwork.inRoom) {
			PhotonClient.Game.SendRpc(this, methodName, parameters, 0);
		}
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer == null) {
			Debug.LogError("RPC " + methodName + ": target player is null");
			return;
		}
		if (targetPlayer.isLocal) {
			Execute(methodName, parameters, PhotonNetwork.player);
		} else if (PhotonNetwork.inRoom) {
			PhotonClient.Game.SendRpc(this, methodName, parameters, targetPlayer.ID);
		}
	}

	// The view's place in its scene, the same for the view of each member.
	internal string Path {
		get { return PathOf(transform); }
	}

	static string PathOf(Transform node)
	{
		return node.parent == null ? node.name : PathOf(node.parent) + "/" + node.name;
	}

	// The view at that place (the scene's Photon behaviours have theirs, whether they used it yet or not).
	internal static PhotonView Find(string path)
	{
		Photon.MonoBehaviour owner = FindObjectsOfType<Photon.MonoBehaviour>().FirstOrDefault(behaviour => PathOf(behaviour.transform) == path);
		return owner != null ? owner.photonView : null;
	}

	internal void Execute(string methodName, object[] parameters, PhotonPlayer sender)
	{
		parameters = parameters ?? new object[0];
		var info = new PhotonMessageInfo(sender, this);
		if (!Execute(GetComponents<UnityEngine.MonoBehaviour>(), methodName, parameters, info)
			&& !(gameObject.placeholder && Execute(transform.root.GetComponentsInChildren<UnityEngine.MonoBehaviour>(true), methodName, parameters, info))) {
			Debug.LogError("PhotonView on " + gameObject.name + " has no method \"" + methodName + "\" marked with [PunRPC] that takes " + parameters.Length + " arguments");
		}
	}

	// Calls the first [PunRPC] method of that name that takes the parameters; false when there is none. A view on a
	// placeholder (a scene that is not there) also reaches the methods that the scene would have put beside it.
	static bool Execute(UnityEngine.MonoBehaviour[] behaviours, string methodName, object[] parameters, PhotonMessageInfo info)
	{
		foreach (UnityEngine.MonoBehaviour behaviour in behaviours) {
			for (Type type = behaviour.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType) {
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), true)) {
						continue;
					}
					object[] args = Arguments(method.GetParameters(), parameters, info);
					if (args == null) {
						continue;
					}
					try {
						method.Invoke(behaviour, args);
					} catch (TargetInvocationException e) {
						ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					}
					return true;
				}
			}
		}
		return false;
	}

	static object[] Arguments(ParameterInfo[] declared, object[] given, PhotonMessageInfo info)
	{
		bool withInfo = declared.Length == given.Length + 1 && declared[declared.Length - 1].ParameterType == typeof(PhotonMessageInfo);
		if (declared.Length != given.Length && !withInfo) {
			return null;
		}
		var args = new object[declared.Length];
		for (int i = 0; i < given.Length; i++) {
			Type wanted = declared[i].ParameterType;
			if (given[i] == null ? wanted.IsValueType : !wanted.IsInstanceOfType(given[i])) {
				return null;
			}
			args[i] = given[i];
		}
		if (withInfo) {
			args[given.Length] = info;
		}
		return args;
	}
}

public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
	All,
	Others,
}

public struct PhotonMessageInfo
{
	public PhotonMessageInfo(PhotonPlayer sender, PhotonView view)
	{
		this.sender = sender;
		photonView = view;
	}

	public PhotonPlayer sender { get; private set; }

	public PhotonView photonView { get; private set; }
}

public class PhotonStream
{
}
