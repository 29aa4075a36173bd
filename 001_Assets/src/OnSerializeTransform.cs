    /// <summary>
    /// Defines which Component of a Transform is synchronized and how.
    /// </summary>
    /// <remarks>Used per PhotonTransformView component as OnSerializeTransform option.</remarks>
    public enum OnSerializeTransform
    {
        /// <summary>
        /// Position gets serialized and only updated remoted *without* straight forward logic for correction.
        /// </summary>
        OnlyPosition,
        /// <summary>Rotation gets serialized and synchronized. Also known as camera(-sync).</summary>
        OnlyRotation,
        /// <summary>This is for rare usage and the height of experimental usage.</summary>
        OnlyScale,
        /// <summary>Position and Rotation are assigned to the remote object - straight forward.</summary>
        PositionAndRotation,
        /// <summary>This synchronization could cause more overhead than usual. Recommended only when being used by experienced developers.</summary>
        All
    }
