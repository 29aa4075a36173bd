/// <summary>
/// Type of custom authentication used when connecting.
/// </summary>
public enum CustomAuthenticationType : byte
{
    /// <summary>
    /// Custom is 0, so the default is Custom, not None; None is byte max 255.
    /// </summary>
    Custom = 0,
    Steam = 1,
    Facebook = 2,
    None = 255,
}
