/*
 * Data passed into the gacha scene and read back when it returns to MyPage.
 */
using API;

public class GachaParameter
{
	public Gacha Gacha { get; set; }
	public ExecuteGachaResponse GachaResponse { get; set; }
	public int Count { get; set; }

	public bool IsGachaFree{ get; set; }
	public bool IsTicket{ get; set; }

	public bool PlayGradeUpAnimation { get; set; }

	//GachaScene遷移前のMyPageで開いていたタブの番号
	public int TabNoFrom{ get; set; }
	/// <summary>
	/// GachaController casts this to CallTicketPage.InformationTo when IsTicket is true.
	/// </summary>
	public object InformationFrom{ get; set; }
}
