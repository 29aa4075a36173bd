/*
 * Page holding a quest id and status and start-button references.
 */
using UnityEngine;


public class MultiLobbyPage : Page
{
    private int questId;

    private UILabel statusLabel;
    private UIButton questStartButton;
}
