/*
 * Holds the guard outcome for one damage frame: the combined result, the damage frame to apply,
 * and each player's own result keyed by player index. The source unit and the snapshot are read
 * through the parent list command, so every command in one list shares that list's snapshot.
 */
using System.Collections.Generic;
using Photon;

public class GuardDamageCommand : ICustomType
{
	private GuardDamageListCommand parent;

	public GuardDamageCommand (GuardDamageListCommand parent)
	{
		this.parent = parent;
		Result = GuardResult.Untouched;
		DamageFrame = null;
		ResultMap = new Dictionary<int, GuardResult> ();
	}

	public GuardResult Result { get; set; }

	public DamageFrame DamageFrame { get; set; }

	public Dictionary<int, GuardResult> ResultMap { get; set; }

	public int SourceUnitId {
			get {
					return ( parent.SourceUnitId );
			}
	}

	public BattleUnit SourceUnit {
			get {
					return ( parent.SourceUnit );
			}
	}

	public BattleSnapshot Snapshot {
			get {
					return ( parent.Snapshot );
			}
	}

	public void Serialize (CustomTypeBuffer buffer)
	{
		// Result is sent as a short, and the per-player results are sent as ints. Deserialize must
		// read the fields in this same order.
		buffer.WriteShort ((short)(int)Result);
		buffer.WriteCustomType (DamageFrame);
		buffer.WriteHash<int, GuardResult> (ResultMap, (b, k) => { b.WriteInt (k); }, (b, v) => { b.WriteInt ((int)v); });
	}

	public void Deserialize (CustomTypeBuffer buffer)
	{
		Result = (GuardResult)buffer.ReadShort ();
		DamageFrame = buffer.ReadCustomType<DamageFrame> ();
		ResultMap = buffer.ReadHash<int, GuardResult> (ResultMap, (b) => { return b.ReadInt (); }, (b) => { return (GuardResult)b.ReadInt (); });
	}
}
