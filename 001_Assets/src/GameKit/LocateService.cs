using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameKit
{
    /// <summary>
    /// コントローラーの切り替え
    /// コントローラーはその名前のGameObjectに、同じ名前のクラスのコンポーネントとして作られる
    /// </summary>
    public class LocateService : SingletonMonoBehaviour<LocateService>
    {
        private readonly Dictionary<string, Controller> controllers = new Dictionary<string, Controller>();
        private Controller currentController;

        public string CurrentControllerName { get; private set; }

        public Controller GetCurrentController()
        {
            return currentController;
        }

        public void SwitchController(string controllerName, object parameter, Action<bool> completion)
        {
            Switch(controllerName, parameter, completion, false);
        }

        /// <summary>
        /// 切り替え、元のコントローラーを破棄する
        /// </summary>
        public void SwitchAndUnloadController(string controllerName, object parameter, Action<bool> completion)
        {
            Switch(controllerName, parameter, completion, true);
        }

        private void Switch(string controllerName, object parameter, Action<bool> completion, bool unload)
        {
            var next = FindOrCreate(controllerName);
            if (next == null)
            {
                Debug.LogError("LocateService: no controller named " + controllerName);
                if (completion != null)
                {
                    completion(false);
                }
                return;
            }

            next.gameObject.SetActive(true);
            next.OnLSWillResume(parameter, isSuccess =>
            {
                if (!isSuccess)
                {
                    if (completion != null)
                    {
                        completion(false);
                    }
                    return;
                }

                var previous = currentController;
                if (previous != null)
                {
                    previous.OnLSStop();
                    if (previous != next)
                    {
                        if (unload)
                        {
                            previous.OnLSDestroy();
                            controllers.Remove(previous.gameObject.name);
                            Destroy(previous.gameObject);
                        }
                        else
                        {
                            previous.gameObject.SetActive(false);
                        }
                    }
                }

                currentController = next;
                CurrentControllerName = controllerName;

                if (completion != null)
                {
                    completion(true);
                }

                next.OnLSResume();
            });
        }

        private Controller FindOrCreate(string controllerName)
        {
            Controller controller;
            if (controllers.TryGetValue(controllerName, out controller) && controller != null)
            {
                return controller;
            }

            var type = typeof(Controller).Assembly.GetType(controllerName);
            if (type == null || type.IsAbstract || !typeof(Controller).IsAssignableFrom(type))
            {
                return null;
            }

            var go = new GameObject(controllerName);
            go.transform.SetParent(transform, false);
            controller = (Controller)go.AddComponent(type);
            controllers[controllerName] = controller;
            return controller;
        }
    }
}
