/*
 * Friend is a Companion whose Type is set to Friend. It can be built from a friend response, a
 * bare player-information response, an existing PlayerInformation or a saved hash. Each
 * constructor keeps both the raw PlayerInformationResponse and a PlayerInformation wrapper. ToHash
 * writes the raw response back under the "PlayerInformation" key, which is the key the hash
 * constructor reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Friend : Companion
{
	public Friend(API.FriendResponse response) : base(response.PlayerInformation)
	{
		base.Type = Companion.Types.Friend;
		// Only the FriendResponse path records when the friend helped; the other constructors
		// leave HelpedAt as the base constructor set it.
		base.HelpedAt = TimeTools.TimeAt(response.HelpedAt);
		this.PlayerInformationResponse = response.PlayerInformation;
		this.PlayerInformation = new PlayerInformation(response.PlayerInformation);
	}

	public Friend(API.PlayerInformationResponse response) : base(response)
	{
		base.Type = Companion.Types.Friend;
		this.PlayerInformationResponse = response;
		this.PlayerInformation = new PlayerInformation(response);
	}

	public Friend(PlayerInformation playerInformation) : base(playerInformation.Response)
	{
		base.Type = Companion.Types.Friend;
		this.PlayerInformationResponse = playerInformation.Response;
		this.PlayerInformation = playerInformation;
	}

	public Friend(Dictionary<string, object> hash) : base(hash)
	{
		this.PlayerInformationResponse = new API.PlayerInformationResponse();
		// The hash must hold a "PlayerInformation" entry, or the dictionary indexer throws
		// KeyNotFoundException.
		this.PlayerInformationResponse.FromHash(hash["PlayerInformation"] as Dictionary<string, object>);
		this.PlayerInformation = new PlayerInformation(this.PlayerInformationResponse);
	}

	public API.PlayerInformationResponse PlayerInformationResponse { get; private set; }

	public PlayerInformation PlayerInformation { get; private set; }

	public override Dictionary<string, object> ToHash()
	{
		Dictionary<string, object> dictionary = base.ToHash();
		dictionary["PlayerInformation"] = this.PlayerInformationResponse.Hash;
		return dictionary;
	}

	public override Color LabelGradientTop
	{
		get
		{
			return new Color(0.6039216f, 1f, 0.5019608f);
		}
	}

	public override Color LabelGradientBottom
	{
		get
		{
			return new Color(0f, 1f, 0.5019608f);
		}
	}

	public override string ThumbnailLabel
	{
		get
		{
			return "Friend";
		}
	}
}
