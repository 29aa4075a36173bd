/*
 * Base for screen controllers: enabling the root view reconfigures the aspect service if one
 * exists and sets the Bugsnag context to the GameObject name. Static helpers check or switch the
 * current controller through the locate service.
 */
using GameKit;
using System;

public abstract class AppController : Controller
{

    void Start()
    {

    }

    protected override void OnEnableRootView()
    {
        if (AspectService.Instance != null)
        {
            AspectService.Instance.Configure();  
        }
        
        BugsnagService.Instance.ChangeContext(gameObject.name);
    }

    protected override void OnDisableRootView()
    {
	}

    public virtual string MaintenanceLayer
    {
        get { return "UI/Camera/Battle/L5"; }
    }

    public static bool IsActive<C>() where C : AppController
    {
        // Compares only the short type name, so same-named classes in different namespaces match
        // alike.
        return typeof(C).Name == (LocateService.Instance).CurrentControllerName;
    }

    public static void SwitchController(string controllerName, object param, Action<bool> completion)
    {
        // Unloads assets first, a call that SwitchAndUnloadController does not make.
        ResourceService.Instance.UnloadAssets();
        LocateService.Instance.SwitchController(controllerName, param, completion);
    }

    public static void SwitchAndUnloadController(string controllerName, object param, Action<bool> completion)
    {
        LocateService.Instance.SwitchAndUnloadController(controllerName, param, completion);
    }
}
