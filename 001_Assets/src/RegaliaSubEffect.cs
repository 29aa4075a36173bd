/*
 * Wraps a sub effect from a server response, keeping its id and building a BattleParamKeyMap from
 * the response's parameter map once, at construction.
 */
using API;

public class RegaliaSubEffect
{
    //==========================================
    // -- params --
    //==========================================
    public int Id;

    //==========================================
    // -- properties --
    //==========================================
    public BattleParamKeyMap ParamMap { get; private set; }

    //==========================================
    // -- function --
    //==========================================
    public RegaliaSubEffect(RegaliaSubEffectResponse response)
    {
        this.Id = response.Id;
        this.ParamMap = new BattleParamKeyMap(response.ParamMap);
    }
}
