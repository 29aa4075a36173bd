/// <summary>
/// Holds a sound effect key scheduled for a frame; isPlayed starts false.
/// </summary>
public class SoundEffectState
{
    public int frame;
    public SoundEffect.Key key;
    public bool isPlayed;

    public SoundEffectState(int frame, SoundEffect.Key key)
    {
        this.frame = frame;
        this.key = key;
        isPlayed = false;
    }
}
