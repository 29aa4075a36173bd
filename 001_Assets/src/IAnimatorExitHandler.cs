/*
 * Extends IEventSystemHandler so the event system can deliver OnAnimatorExit with its Animator.
 */
using UnityEngine;
using UnityEngine.EventSystems;

//アニメーション終了のハンドリング
public interface IAnimatorExitHandler:IEventSystemHandler{
	void OnAnimatorExit(Animator animator);
}
