/*
 * Base class for room UI parts. It gives lazy access to the RoomDetailPage component on
 * "NewMultiLobbyPanel" under "L2", and through that page to the room model and its multi-unit
 * list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Constant;
using System.Collections.Generic;

public class MultiRoomController : MonoBehaviour
{
    private RoomDetailPage roomDetailPage;

    public RoomDetailPage RoomDetailPage
    {
        // The ?? operator caches the lookup, so the scene search runs only while the field is
        // still null.
        get { return this.roomDetailPage ?? (this.roomDetailPage = GameObject.Find("L2").transform.Find("NewMultiLobbyPanel").GetComponent<RoomDetailPage>()); }
    }

    public RoomModel RoomModel
    {
        get { return this.RoomDetailPage.RoomModel; }
    }

    public List<Unit> MultiUnits
    {
        get { return this.RoomDetailPage.RoomModel.MultiUnits; }
    }
}
