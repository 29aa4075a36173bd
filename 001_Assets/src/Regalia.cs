/*
 * Models one owned regalia from a server response, together with the quality type it refers to.
 * Static data is looked up on demand: Master, Name and RarityId come from UserService's master map
 * by MasterId, and QualityType and Rarity come from RegaliaConsts. Equip and favorite state are
 * bit flags in BelongingStatus. The composite helpers work out the cost and experience of feeding
 * this regalia into the one passed in, using the rarity coefficient and a series bonus.
 */
using UnityEngine;
using System;
using System.Linq;

public class QualityType
{
	public QualityType( API.RegaliaQualityTypeResponse response )
	{
		UpdateFromResponse( response );
	}

	public int Id { get; private set; }
	public string Name { get; private set; }
	public string ColorCode { get; private set; }

	public void UpdateFromResponse( API.RegaliaQualityTypeResponse response )
	{
		Id = response.Id;
		Name = response.Name;
		ColorCode = response.Color;
	}
}

public class Regalia
{
	/// <summary>
	/// The values are bits and can combine, e.g. equipped and favorite is 0x03.
	/// </summary>
	[System.Flags]
	public enum BelongingFlags
	{
		None     = 0,
		Equip    = 0x01,
		Favorite = 0x02,
	}

	public Regalia( API.RegaliaResponse response )
	{
		UpdateFromResponse( response );
	}

	/// <summary>
	/// Copies every field; MainEffects is an array, so both instances share the same effect
	/// objects.
	/// </summary>
	public Regalia( Regalia other )
	{
		Id = other.Id;
		Level = other.Level;
		Exp = other.Exp;
		TotalExp = other.TotalExp;
		EvolutionCount = other.EvolutionCount;
		MasterId = other.MasterId;
		BelongingStatus = other.BelongingStatus;
		BelongingId = other.BelongingId;
		MainEffects = other.MainEffects;
		CompositeExp = other.CompositeExp;
		CompositeCost = other.CompositeCost;
		SellingPrice = other.SellingPrice;
		CanEvolution = other.CanEvolution;
		CanEvolutionSimulate = other.CanEvolutionSimulate;
		QualityId = other.QualityId;
		IsNew = other.IsNew;
		CreatedAt = other.CreatedAt;
	}

	public string Id { get; private set; }
	public int Level { get; private set; }
	public int Exp { get; private set; }
	public int TotalExp { get; private set; }
	public int EvolutionCount { get; private set; }
	public int MasterId { get; private set; }
	public BelongingFlags BelongingStatus { get; private set; }
	public RegaliaMainEffect[] MainEffects { get; private set; }
	public int CompositeExp { get; private set; }
	public int CompositeCost { get; private set; }
	public int SellingPrice { get; private set; }
	public string BelongingId { get; private set; }
	public bool CanEvolution { get; private set; }
	public bool CanEvolutionSimulate { get; private set; }
	public int QualityId { get; private set; }
	public bool IsNew { get; set; }
	public int CreatedAt { get; private set; }

	public void UpdateFromResponse( API.RegaliaResponse response )
	{
		Id = response.Id;
		Level = response.Level;
		Exp = response.Exp;
		TotalExp = response.TotalExp;
		EvolutionCount = response.EvolutionCount;
		MasterId = response.MasterId;
		BelongingStatus = (BelongingFlags)response.BelongingStatus;
		BelongingId = response.BelongingId;
		CompositeExp = response.CompositeExp;
		CompositeCost = response.CompositeCost;
		SellingPrice = response.SellingPrice;
		CanEvolution = response.CanEvolution;
		CanEvolutionSimulate = response.CanEvolutionSimulate;
		QualityId = response.QualityId;
		IsNew = response.DisplayNewBadge;
		CreatedAt = response.CreatedAt;

		// Built last because each RegaliaMainEffect reads this regalia's Name (through MasterId)
		// and Level while it is constructed.
		MainEffects = response.MainEffects.Select( x => new RegaliaMainEffect( this, x ) ).ToArray();
	}

	public  RegaliaMasterData Master => UserService.Instance.RegaliaMasterMap[ MasterId ];
	public string Name => Master.Name;
	public int RarityId => Master.RarityId;

	public Unit BelongingUnit
	{
		get
		{
			// A blank BelongingId means the regalia is not held by a unit.
			if ( BelongingId.IsBlank() )
				return null;

			return UserService.Instance.UnitMap.GetOrDefault( BelongingId, null );
		}
	}

	/// <summary>
	/// Rarity 3 and above gets the attention treatment.
	/// </summary>
	public bool HasRarityAttention => RarityId > 2;
	public string MainEffectDescription => "メイン";
	public string SubEffectDescription => "サブ";
	public bool IsEquipable( Unit unit ) => Master.IsEquipable( unit );
	/// <summary>
	/// Same series means the two masters share a SeriesId.
	/// </summary>
	public bool IsSeries( Regalia other ) => Master.SeriesId == other.Master.SeriesId;
	public int EvolutionCost => Master.EvolutionMap.Cost;
	/// <summary>
	/// Tests the single bit, so this stays true whatever other flags are set.
	/// </summary>
	public bool IsEquip => ( BelongingStatus & BelongingFlags.Equip ) != BelongingFlags.None;
	public bool IsFavorite => ( BelongingStatus & BelongingFlags.Favorite ) != BelongingFlags.None;
	public bool IsMaxLevel => Level >= Master.MaxLevel;
	public int NextExp => NextExpFor( Level );
	/// <summary>
	/// Throws KeyNotFoundException if QualityId is missing from the constants map.
	/// </summary>
	public QualityType QualityType => UserService.Instance.RegaliaConsts.QualityTypesMap[ QualityId ];
	public API.RegaliaRarityResponse Rarity => UserService.Instance.RegaliaConsts.RarityMap[ Master.RarityId ];

	public SpritePath IconPath => RegaliaUtil.GetIconPath( Master.TypeId, QualityId );

	public string IconAssetBundlePath => IconPath.AssetPath.ToLower();

	public int NextExpFor( int level )
	{
		// Reads the experience needed at the given level from the master's table.
		return Master.ExpMap[ level ];
	}

	public int ComputeCompositeCost( Regalia regalia )
	{
		// Scales this regalia's base cost by the rarity coefficient of the regalia passed in, and
		// the result is a multiple of 100.
		var value = CompositeCost * regalia.Rarity.CompositeCostCoef;
		return Mathf.CeilToInt( value / 100 ) * 100;
	}

	/// <summary>
	/// Adds this regalia's own TotalExp to its scaled CompositeExp; the argument only decides
	/// whether the series bonus applies. E.g. TotalExp 500, CompositeExp 101 and a bonus rate of
	/// 1.5 give 500 + ceil(151.5) = 652.
	/// </summary>
	public int ComputeCompositeExp( Regalia regalia )
	{
		var bonusRate = 1f;
		if ( IsSeries( regalia ) )
		{
			bonusRate = UserService.Instance.RegaliaConsts.CompositeBonusRate;
		}

		return TotalExp + Mathf.CeilToInt( CompositeExp * bonusRate );
	}
}
