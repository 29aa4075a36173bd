    /// <summary>
    /// Lets you define which remote Actors get your messages. By default, messages go to all others.
    /// </summary>
    /// <remarks>
    /// Used for PUN's RPCs as well as for RaiseEvent.
    /// </remarks>
    /// <seealso href="https://doc.photonengine.com/en-us/pun/current/gameplay/rpcsandraiseevent#rpcs_and_raising_events_per_player_or_groups_of_players">PUN manual: RPCs and RaiseEvent</seealso>
    public enum ReceiverGroup : byte
    {
        /// <summary>Default value: Sends to all other players in the same room but not to this client.</summary>
        Others,

        /// <summary>Sends to all players in this room, including this client/origin.</summary>
        All,

        /// <summary>Sends only to the Master client. Use this for anything a client shouldn't decide without the master.</summary>
        MasterClient,
    }
