/*
 * Keeps at most one target marker over a chosen area of the battle map. CreateTargetMarker
 * destroys any marker it made before. Then, unless the area is None, it instantiates the lazily
 * loaded prefab under this transform at that area's fixed local position.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildBattleTargetMarkerEffect : MonoBehaviour {
    private Object targetMarkerObject;
    private readonly string TARGET_MARKER_PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleTargetMarker";
    /// <summary>
    /// Local positions indexed by area type minus one, so the first entry serves area type 1.
    /// </summary>
    private readonly List<Vector3> AREA_POSITIONS = new List<Vector3>() {
            new Vector3(-170.0f, -22.0f, 0.0f), new Vector3(7.0f, 68.0f, 0.0f), new Vector3(184.0f, -10.0f, 0.0f)
    };

    private Object TargetMarkerObject {
        get {
            if (targetMarkerObject == null)
            {
                targetMarkerObject = Resources.Load(TARGET_MARKER_PREFAB_PATH);
            }
            return targetMarkerObject;
        }
    }

    private GameObject madeTargetMarker;

    public void CreateTargetMarker(GuildBattle.AreaType area) {
        if(madeTargetMarker != null) {
            Destroy(madeTargetMarker);
        }
        // A None area only clears the old marker, leaving no marker shown.
        if(area == GuildBattle.AreaType.None) {
            return;
        }

        madeTargetMarker = Instantiate(TargetMarkerObject) as GameObject;
        madeTargetMarker.transform.SetParent(transform, false);
        madeTargetMarker.transform.localPosition = GetAreaPosition(area);
    }

    private Vector3 GetAreaPosition(GuildBattle.AreaType area) {
        if(area == GuildBattle.AreaType.None) {
            return Vector3.zero;
        }
        return AREA_POSITIONS[(int)area - 1];
    }
}
