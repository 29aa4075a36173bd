/*
 * Scene-lifecycle controller for the gacha scene. OnLSWillResume stores the incoming
 * GachaParameter, or a default one, and adds the gacha load level. OnLSResume hands that parameter
 * to the GachaManager on the "Game" object. OnLSStop tears down the manager, hides the view and
 * clears popups. SwitchMyPage packs the results and return information into a dictionary and
 * switches back to MyPageController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GachaController : AppController
{
    GachaParameter parameter;

	// =====================================================================================
	#region Lifecycle

    public override void OnLSWillResume(object parameterObject, Action<bool> completion)
    {
        PerformanceService.Instance.WasteEnergy(this);
        if (parameterObject == null)
        {
            // With no parameter passed in, the default is gacha 1 from GachaMap, a count of 10 and
            // not free.
            parameter = new GachaParameter();
			parameter.Gacha = UserService.Instance.GachaMap[1];
            parameter.Count = 10;
			parameter.IsGachaFree = false;
			parameter.InformationFrom = null;
        }
        else
        {
            parameter = (GachaParameter)parameterObject;
        }
        ResourceService.Instance.AddLoadLevel(ResourceLoadLevel.Gacha);
        completion(true);
    }

    public override void OnLSResume()
    {
        ShowRootView();

        var gachaManager = GameObject.Find("Game").GetComponent<GachaManager>();
        gachaManager.Prepare(parameter);
    }

    public override void OnLSStop()
    {
        // Looked up by full path and null-checked, so stopping works even when the Game object is
        // absent.
        var ge = GameObject.Find("/MyPageRoot/Game");
        if (ge != null)
        {
            var gachaManager = ge.GetComponent<GachaManager>();
            gachaManager.Teardown();
        }

        HideRootView();
        Popup.Clear();
    }

    public override void OnLSDestroy()
    {
    }

	#endregion
	// =====================================================================================


	public void SwitchMyPage(List<GachaResult> gachaResults)
	{
		// Ticket gachas return with the ticket-result param type, all others with the plain result
		// type.
		MyPageController.ParamType paramType = parameter.IsTicket ? MyPageController.ParamType.GachaTicketResult : MyPageController.ParamType.GachaResult;
		var param = new Dictionary<string, object>();
		param.Add("paramType", paramType);
		param.Add("gachaResults", gachaResults);

		// uiId is added only when the gacha has an interface master.
		if( parameter.Gacha.Interface.Master != null ){
			param.Add ("uiId", parameter.Gacha.Interface.Master.Id);
		}

		param.Add ("tabNo", parameter.TabNoFrom);//この行はIsTicketの条件分岐より前になければならない

		if( parameter.IsTicket ){
			// When IsTicket is true, InformationFrom must hold a CallTicketPage.InformationTo, or
			// this cast throws.
			var info = (CallTicketPage.InformationTo) parameter.InformationFrom;
			param.Add ("pageFrom", info.From);
			param.Add ("activeGachaUiId", info.ActiveGachaUiId);
		}

		param.Add("gachaId", parameter.Gacha.Id);

		// After the switch, the loading screen is hidden, Page is reinitialized and the Gacha
		// scene is unloaded.
		SwitchController("MyPageController", param, _ =>
			{
				LoadingManager.Instance.Hide();
				Page.Initalize();
				SceneManager.UnloadScene("Gacha");
			});
	}
}
