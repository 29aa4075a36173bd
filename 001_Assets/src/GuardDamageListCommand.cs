/*
 * Bundles the guard outcomes resolved in one pass into a single network payload: the attacker's
 * unit id, one shared battle snapshot and the per-frame commands. The parameterless constructor
 * uses the null unit id, which gives an empty target for deserialization.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuardDamageListCommand : Photon.ICustomType
{
		public GuardDamageListCommand (int sourceUnitId)
		{
				SourceUnitId = sourceUnitId;
				Snapshot = new BattleSnapshot ();
				GuardDamages = new List<GuardDamageCommand> ();
		}

		public GuardDamageListCommand ()
				: this (BattleUnit.NULL_UNIT_ID)
		{
		}

		public int SourceUnitId {
			get;
			set;
		}

		public BattleSnapshot Snapshot {
			get;
			private set;
		}

		public List<GuardDamageCommand> GuardDamages {
			get;
			private set;
		}

		public void Serialize (Photon.CustomTypeBuffer buffer)
		{
				buffer.WriteInt (SourceUnitId);
				buffer.WriteCustomType (Snapshot);
				buffer.WriteCustomTypeList (GuardDamages);
		}

		public void Deserialize (Photon.CustomTypeBuffer buffer)
		{
				SourceUnitId = buffer.ReadInt ();
				Snapshot = buffer.ReadCustomType (Snapshot);
				// Each command it reads is built with this object as parent, so its SourceUnit and
				// Snapshot resolve through this list.
				GuardDamages = buffer.ReadCustomTypeList (GuardDamages, () => new GuardDamageCommand (this));
		}

		public BattleUnit SourceUnit {
			get {
					// The unit is looked up in the unit store on each access and is not cached.
					return ( Battle.Instance.UnitStore.FindUnit (SourceUnitId) );
			}
		}
}
