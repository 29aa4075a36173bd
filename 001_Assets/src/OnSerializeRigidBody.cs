    /// <summary>
    /// Defines which values are being synchronized for a RigidBody (and how).
    /// </summary>
    public enum OnSerializeRigidBody
    {
        /// <summary>
        /// OnlyVelocity is 0 and therefore the default choice.
        /// </summary>
        OnlyVelocity,
        OnlyAngularVelocity,
        All,
    }
