/*
 * Holds the server-sent regalia constants: quality types and rarities keyed by Id, and the series
 * composite bonus rate. Each update replaces both maps rather than merging, and a duplicate Id
 * throws while the maps are being built.
 */
using System.Collections.Generic;
using System.Linq;

public class RegaliaConsts
{
	public RegaliaConsts( API.FetchRegaliaConstsResponse response )
	{
		UpdateFromResponse( response );
	}

	public Dictionary<int, QualityType> QualityTypesMap { get; private set; }
	public float CompositeBonusRate { get; private set; }
	public Dictionary<int, API.RegaliaRarityResponse> RarityMap { get; private set; }

	public void UpdateFromResponse( API.FetchRegaliaConstsResponse response )
	{
		QualityTypesMap = new Dictionary<int, QualityType>();
		foreach ( var qualityTypeResponse in response.QualityTypes )
		{
			QualityTypesMap.Add( qualityTypeResponse.Id, new QualityType( qualityTypeResponse ) );
		}

		CompositeBonusRate = response.CompositeBonusRate;
		RarityMap = response.Rarities.ToDictionary( x => x.Id );
	}
}
