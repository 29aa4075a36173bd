    /// <summary>Used by ...PropertiesForAllRooms methods to specify additional lists.</summary>
    [System.Flags]
    public enum PropertyTypeFlag : byte
    {
        /// <summary>Use for nothing extra.</summary>
        None = 0,
        /// <summary>Can be used to include game (aka room) properties in OpGetPropertiesOfAllRooms() or OpLobbyStats().</summary>
        Game = 1,
        /// <summary>Can be used to include actor (aka player) properties in OpGetPropertiesOfNamedRooms() or OpLobbyStats().</summary>
        Actor = 2,
        /// <summary>Combines Game and Actor properties.</summary>
        GameAndActor = Game | Actor,
    }
