using System;
using UnityEngine;

namespace GameKit
{
    /// <summary>
    /// 画面(シーン)ごとのコントローラー
    /// LocateServiceが切り替え時にOnLS*を順に呼ぶ
    /// </summary>
    public abstract class Controller : MonoBehaviour
    {
        private GameObject rootView;

        /// <summary>
        /// このコントローラーの画面の根
        /// </summary>
        public GameObject RootView
        {
            get
            {
                if (rootView == null)
                {
                    var t = transform.Find("RootView");
                    if (t == null)
                    {
                        var go = new GameObject("RootView");
                        go.transform.SetParent(transform, false);
                        t = go.transform;
                    }
                    rootView = t.gameObject;
                }
                return rootView;
            }
        }

        protected void ShowRootView()
        {
            RootView.SetActive(true);
            OnEnableRootView();
        }

        protected void HideRootView()
        {
            RootView.SetActive(false);
            OnDisableRootView();
        }

        protected virtual void OnEnableRootView()
        {
        }

        protected virtual void OnDisableRootView()
        {
        }

        /// <summary>
        /// 切り替え前の準備。終わったらcompletion(true)を呼ぶ
        /// </summary>
        public virtual void OnLSWillResume(object parameter, Action<bool> completion)
        {
            completion(true);
        }

        /// <summary>
        /// 表示中のコントローラーになった
        /// </summary>
        public virtual void OnLSResume()
        {
        }

        /// <summary>
        /// 別のコントローラーに切り替わる
        /// </summary>
        public virtual void OnLSStop()
        {
        }

        /// <summary>
        /// 破棄される
        /// </summary>
        public virtual void OnLSDestroy()
        {
        }
    }
}
