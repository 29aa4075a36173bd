/*
 * Holds the guild battle screen's layer transforms and main UI parts as inspector references and
 * exposes them read-only. Prepare sets up the header, footer, page and log in that order, then
 * creates the background under backgroundTransform and prepares it. Teardown tears down only the
 * footer, and SetActiveTouchOverlay toggles the overlay object.
 */
using UnityEngine;

public class GuildBattleUILayer : MonoBehaviour {
    [SerializeField]
    private Transform l1Transform;
    [SerializeField]
    private Transform l2Transform;
    [SerializeField]
    private Transform l3Transform;
    [SerializeField]
    private Transform l4Transform;
    [SerializeField]
    private Transform l5Transform;
    [SerializeField]
    private Transform l6Transform;
    [SerializeField]
    private GuildBattleHeader header;
    [SerializeField]
    private GuildBattleFooter footer;
    [SerializeField]
    private GuildBattlePage page;
    [SerializeField]
    private GuildBattleLogPanel log;
    [SerializeField]
    private Transform backgroundTransform;
    [SerializeField]
    private GuildBattleBackground background;
    [SerializeField]
    private GameObject touchOverlay;

    public Transform L1Transform { get { return l1Transform; } }
    public Transform L2Transform { get { return l2Transform; } }
    public Transform L3Transform { get { return l3Transform; } }
    public Transform L4Transform { get { return l4Transform; } }
    public Transform L5Transform { get { return l5Transform; } }
    public Transform L6Transform { get { return l6Transform; } }
    public GuildBattleHeader Header { get { return header; } }
    public GuildBattleFooter Footer { get { return footer; } }
    public GuildBattlePage Page { get { return page; } }
    public GuildBattleLogPanel Log { get { return log; } }

    /// <summary>
    /// Prepare overwrites the serialized value with the instance made by
    /// GuildBattleBackground.Create; before Prepare, this returns whatever was serialized.
    /// </summary>
    public GuildBattleBackground Background { get { return background; } }

    public void Prepare() {
        Header.Prepare();
        Footer.Prepare();
        Page.Prepare();
        Log.PrepareOnce();
        // The background is created last, after the other parts are prepared.
        background = GuildBattleBackground.Create(backgroundTransform);
        Background.Prepare();
    }

    public void Teardown() {
        Footer.Teardown();
    }

    public void SetActiveTouchOverlay(bool active) {
        touchOverlay.SetActive(active);
    }
}
