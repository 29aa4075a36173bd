/// <summary>
/// 登録中（チュートリアルの前半）のコントローラー。マイページと同じ画面でチュートリアルの手順を進める
/// </summary>
public class RegistController : MyPageController
{
}
