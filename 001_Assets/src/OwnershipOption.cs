/// <summary>
/// Defines how and if ownership on this PhotonView is handled on manual Instantation and when a player leaves the room.
/// </summary>
public enum OwnershipOption
{
    /// <summary>
    /// Ownership is fixed. Instantiated objects stick with their creator, scene objects always belong to the Master Client.
    /// </summary>
    Fixed,
    /// <summary>
    /// Objects will always get the owner of the allocated scene-view ID and this owner will handle the Destroy() calls via the normal rule.
    ///
    /// The game logic has to ensure that the local player Destroys any objects the remote player instantiated (if the remote player leaves).
    /// This implies that the remote player can't instantiate "public" objects that should survive.
    /// </summary>
    Takeover,
    /// <summary>
    /// Ownership may be taken away if a remote player requests it (PhotonView.RequestOwnership() and TransferOwnership()). Implies takeover.
    ///
    /// The current owner / client entirely decides if a takeover request should be granted or denied.
    /// </summary>
    Request,
}
