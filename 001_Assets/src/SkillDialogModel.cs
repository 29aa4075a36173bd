/*
 * Yes/no skill dialog. Prepare parents it under the L2 object and returns a promise that
 * OnYesClick resolves and OnNoClick rejects, so Prepare must run before either click.
 */
using UnityEngine;	
using Promises;

//スキルダイアログのモデル
public class SkillDialogModel : MonoBehaviour {

    private Deferred deferred;

    public Promise Prepare(Unit unit)
    {
		transform.parent = GameObject.Find ("L2").transform;
		transform.localScale = new Vector3 (1f, 1f, 1f);

        deferred = new Deferred();

        return deferred.Promise();
    }

    //はいボタン
    public void OnYesClick()
    {
        deferred.Resolve();
    }

    //いいえボタン
    public void OnNoClick()
    {
        deferred.Reject();
    }

}
