/*
 * Handles sphere activation as a Photon RPC. Prepare must set Battle first, because the unit and
 * sphere stores are read from it. Unknown or not-ready spheres are ignored. Otherwise a command is
 * built inside a server turn action, sphere use is recorded, and the command is sent to the master
 * client.
 */
using Photon;

public class BattleServer : BattleMonoBehaviour {
  public Battle Battle { get; private set; }
  public UnitStore UnitStore => this.Battle.UnitStore;
  public SphereStore SphereStore => this.Battle.SphereStore;

  public void Prepare(Battle battle) {
    this.Battle = battle;
  }

  [PunRPC]
  private void ActivateSphereRPC(int sphereId, int sourceUnitId) {
    var sourceUnit = this.UnitStore.FindUnit(sourceUnitId);
    var sourcePlayer = sourceUnit.OwnerPlayer;
    var targetSphere = this.Battle.SphereStore.SphereList.Find(s => s.Id == sphereId);

    if (targetSphere == null || targetSphere.IsReady == false) {
      return;
    }

    this.UnitStore.BeginTurnActionInServer(sourceUnit);

    var command = targetSphere.CreateActivateCommand(sourceUnit);
    this.Battle.MeasurementStore.UseSphere();
    this.UnitStore.ApplyComputedAilments(command); // 턴 계산시 별 사용으로 인해 인해 스테이터스 변경 값 누락분 보충
    this.UnitStore.EndTurnActionInServer();

    // Only the master client receives the command, under the handler name
    // OnReceiveActivateSphereRPC.
    this.HeadQuarter.RequestOnlyMaster("OnReceiveActivateSphereRPC", command);
  }
}
