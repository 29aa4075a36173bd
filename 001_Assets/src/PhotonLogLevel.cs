/// <summary>
/// Options for the amount of logging done by Photon Unity Networking (PUN).
/// </summary>
public enum PhotonLogLevel
{
    /// <summary>Only errors are logged.</summary>
    ErrorsOnly,
    /// <summary>Informs about connection and matchmaking steps.</summary>
    Informational,
    /// <summary>For improved logging in short-term debugging.</summary>
    Full,
}
