/*
 * Shows the newest guild battle system logs in a fixed column of pooled labels. Prepare builds the
 * labels once and then draws, so it must run before UpdateView, which indexes logLabels.
 * UpdateView copies the first logs into the labels, and skips the work when the first log's Id
 * matches the one last shown.
 */
using UnityEngine;

using UniLinq;

public class GuildBattleQuickSystemLog : MonoBehaviour {
    private int maxLogCount;
    private UILabel[] logLabels;
    /// <summary>
    /// Id of the first log last written; PrepareCache resets it.
    /// </summary>
    private string lastMessageId;
    private readonly string TEXT_PREFAB_PATH = "Communication/Prefabs/GuildBattleQuickLogLabel";

    private GameObject textPrefab;
    public GameObject TextPrefab
    {
        get
        {
            if (textPrefab == null)
            {
                textPrefab = Resources.Load<GameObject>(TEXT_PREFAB_PATH);
            }
            return textPrefab;
        }
    }

    public void Prepare() {
        PrepareCache();
        UpdateView();
    }

    private void PrepareCache() {
        lastMessageId = string.Empty;
        maxLogCount = GuildBattleFetchData.MAX_DISPLAY_COUNT_QUICK_SYSTEM_LOG;
        logLabels = new UILabel[maxLogCount];

        var gridTransform = transform.Find("Scroll View").transform.Find("grid");
        var fromY = 0.0f;
        for(int i = 0; i < maxLogCount; ++i) {
            Vector3 position = new Vector3(0, fromY);
            GameObject alphaObject = SingletonMonoBehaviour<ObjectPoolService>.Instance.GetGameObject(TextPrefab, gridTransform, position, true);
            alphaObject.name = i.ToString();
            logLabels[i] = alphaObject.transform.Find("Label").GetComponent<UILabel>();
            
            // Each label sits below the previous one by its collider height, so labels of height
            // 40 land at y 0, -40 and -80.
            float height = alphaObject.GetComponent<BoxCollider>().size.y;
            fromY -= height;
        }
    }

    public void UpdateView() {
        var logList = GuildBattle.Instance.Fetch.SystemLogs;
        if(logList.Count == 0) {
            return;
        }

        string messageId = logList.First().Id;
        if(messageId.Equals(lastMessageId)) {
            return;
        }
        
        // When there are fewer logs than labels, the remaining labels keep their previous text.
        var systemLogList = logList.Take(maxLogCount).ToList();
        for(int i = 0; i < systemLogList.Count; ++i) {
            logLabels[i].text = systemLogList[i].MessageWithColorCode;
        }

        lastMessageId = messageId;
    }
}
