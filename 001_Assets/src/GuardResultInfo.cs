/*
 * One player's guard tap for a damage frame, sent over the network and passed to
 * GuardManager.AddGuardResult. The parameterless constructor sets player 0, None and frame 0 as a
 * deserialization target.
 */
using UnityEngine;

public class GuardResultInfo : Photon.ICustomType
{
		public GuardResultInfo ()
				: this (0, GuardResult.None, 0)
		{
		}

		public GuardResultInfo (int playerIndex, GuardResult result, DamageFrame frame)
				: this (playerIndex, result, frame.Id)
		{
		}

		public GuardResultInfo (int playerIndex, GuardResult result, int frameId)
		{
				PlayerIndex = playerIndex;
				Result = result;
				FrameId = frameId;
		}

		public int PlayerIndex { get; set; }

		public GuardResult Result { get; set; }

		public int FrameId { get; set; }

		public void Serialize (Photon.CustomTypeBuffer buffer)
		{
				// PlayerIndex and Result are written as shorts and FrameId as an int. Deserialize
				// reads them in the same order.
				buffer.WriteShort ((short)PlayerIndex);
				buffer.WriteShort ((short)(int)Result);
				buffer.WriteInt (FrameId);
		}

		public void Deserialize (Photon.CustomTypeBuffer buffer)
		{
				PlayerIndex = buffer.ReadShort ();
				Result = (GuardResult)buffer.ReadShort ();
				FrameId = buffer.ReadInt ();
		}
}
