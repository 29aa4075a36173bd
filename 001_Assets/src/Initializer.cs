using Promises;
using UnityEngine;
using System;
using UniRx;
using System.Linq;
using UnityEngine.SceneManagement;

public class Initializer : SingletonMonoBehaviour<Initializer> {
	private enum MigrationType{
		None,
		Code,
		Platform
	}

	private enum LoginState{
		Init,
		InitializeDevice,
		Authenticate,
		ConfirmSkipAuthenticate,
		CheckMigrationData,
		ConfirmMigrationData,
		ConfirmMigrationCode,
		SignUp,
		Login,
		UpdateUserParameter,
		PreparePurchase,
		PrepareTutorial,
		Completed
	}

	/// <summary>
	/// フェッチ中にログイン失敗してもリトライ可能な最大数
	/// </summary>
	private readonly int LOGIN_FAILED_LIMIT = 3;
	private LoginState loginState                   = LoginState.Authenticate;
	private Deferred loginDeferred;
	public static long loginStartAt                 = 0;
	/// <summary>
	/// ログイン失敗した回数
	/// </summary>
	private int loginFailedCount      = 0;
	private MigrationType migrationType      = MigrationType.None;
	private string migrationCode             = string.Empty;
	private string migrationPassword         = string.Empty;
	private string migrationClientId         = string.Empty;
	private static readonly string BLANK_WORD      = "-";
	private static readonly int AUTHENTICATION_TIMEOUT = 30;

	public void Prepare(){
		if(Debug.isDebugBuild && GameObject.FindObjectOfType<DebugService>() == null){
			GameObject.Find("App").AddComponent<DebugService>();
		}
		loginStartAt    = TimeTools.UnixTime();
		Initialize();
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy();
		RegisterCommonRequest();
		loginState      = LoginState.Init;
	}

	private void Initialize() {
		Page.Initalize ();
		Popup.Clear ();
		SingletonMonoBehaviour<BackKeyService>.Instance.Clear();
	}

	public void Teardown() {
		migrationType   = MigrationType.None;
		migrationCode   = string.Empty;
		migrationPassword = string.Empty;
		migrationClientId = string.Empty;

		PurchasePlugin plug = GetComponent<PurchasePlugin>();
		if(plug != null){
			plug.Teardown();
		}

		if(loginDeferred != null){
			loginDeferred.Reject();
			loginDeferred = null;
		}

		loginState      = LoginState.Init;
	}

	#region ログインフェーズ
	private void ChangeLoginState(LoginState state){
		loginState = state;
		LoginStateEnter();
	}

	private void LoginStateEnter(){
		switch(loginState) {
		case LoginState.InitializeDevice:
			InitializeDevice();
			break;
		case LoginState.Authenticate:
			Authenticate();
			break;
		case LoginState.ConfirmSkipAuthenticate:
			ConfirmSkipAuthenticate();
			break;
		case LoginState.CheckMigrationData:
			CheckMigrationData();
			break;
		case LoginState.ConfirmMigrationData:
			ConfirmMigrationData();
			break;
		case LoginState.ConfirmMigrationCode:
			ConfirmMigrationCode();
			break;
		case LoginState.SignUp:
			SignUpOrMigrate();
			break;
		case LoginState.Login:
			Login();
			break;
		case LoginState.UpdateUserParameter:
			UpdateUserParameter();
			break;
		case LoginState.PreparePurchase:
			PreparePurchase();
			break;
		case LoginState.PrepareTutorial:
			PrepareTutorial();
			break;
		case LoginState.Completed:
			OnLoginComplete();
			break;
		default:
			break;
		}
	}

	public Promise SignUp(){
		loginDeferred = new Deferred ();
		ChangeLoginState(LoginState.InitializeDevice);
		return loginDeferred;
	}

	public void InitializeDevice(){
		SingletonMonoBehaviour<NativeDeviceService>.Instance
			.LoadAsync()
				.Subscribe (_ => {
					ChangeLoginState (LoginState.Authenticate);
				});
	}

	public void Authenticate(){
		if(SingletonMonoBehaviour<SocialPlatformService>.Instance.IsDisconnected()) {
			AuthenticateCore(false);
			return;
		}

		SingletonMonoBehaviour<LoadingManager>.Instance.Show();

		var disposable = new CompositeDisposable();
		Observable.Timer(TimeSpan.FromSeconds(AUTHENTICATION_TIMEOUT)).TakeWhile(_ => disposable != null).Subscribe(_ => {
			SingletonMonoBehaviour<LoadingManager>.Instance.Hide();

			#if UNITY_ANDROID
			string PlatformName = "Google Play ゲーム";
			#elif UNITY_IOS
			string PlatformName = "Game Center";
			#endif

			string body = string.Format (
				"{0}\nに接続できません。\nアプリを再度、起動してください。",
				PlatformName
			);

			Popup.Instance.Message(body)
				.Done (() => {
					Application.Quit ();
				});

			disposable = null;
		}).AddTo(disposable);

		SingletonMonoBehaviour<SocialPlatformService>.Instance.Authenticate (
			(isSuccess) => {
				// 認証を待たずにタイムアウトしていたら処理をしない。
				if(disposable == null) return;
				disposable.Dispose();
				disposable = null;

				if (!isSuccess) {
					// 接続に失敗した場合、二度と認証が走らないようにSocialPlatformServiceを無効にする
					// (簡易メニューのオンライン特典受け取りボタンのタップ時に認証がキックされないように)
					SingletonMonoBehaviour<SocialPlatformService>.Instance.SetDisable(true);
				}else{
					SingletonMonoBehaviour<SocialPlatformService>.Instance.SetDisable(false);
				}
				AuthenticateCore (isSuccess);

				SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
			});
	}

	private void AuthenticateCore(bool result){
		SingletonMonoBehaviour<FoxService>.Instance.SendConversion();
		if (Account.Instance.IsSignUp){
			ChangeLoginState( LoginState.Login );
		}else if(result){
			ChangeLoginState (LoginState.CheckMigrationData);
		}else{
			ChangeLoginState (LoginState.ConfirmMigrationCode);
		}
	}

	private void ConfirmSkipAuthenticate() {
		string title = string.Format ("{0}認証エラー",
			Account.Instance.PlatformName
		);

		string body = string.Format(
			"{0}での認証に失敗しました。自動引き継ぎが有効になりませんが続行しますか？",
			Account.Instance.PlatformName
		);

		Popup.Instance.Confirm (body, title)
			.Done (() => {
				ChangeLoginState (LoginState.ConfirmMigrationCode);
			})
			.Fail (() => {
				ChangeLoginState (LoginState.Authenticate);
			});
	}

	private void ConfirmMigrationCode(){
		string title = "引き継ぎ確認";
		string body	= "引き継ぎコードを使って\nデータを引き継ぎますか？";

		Popup.Instance.Confirm (body, title)
			.Done (() => {
				TakeOverPopup.Instance.Open()
					.Then (inputInfo => {
						return MigrateWithCode(inputInfo.MigrationCode, inputInfo.Password);
					})
					.Done (() => {
						// @memo ここでは通信できたかどうかだけで決まる
						ChangeLoginState (LoginState.Login);
					})
					.Fail (() => {
						ChangeLoginState (LoginState.ConfirmMigrationCode);
					});
			})
			.Fail (() => {
				ChangeLoginState (LoginState.SignUp);
			});
	}

	private void Login() {
		SingletonMonoBehaviour<MATService>.Instance.SetUserId();

		var loginRequest		= new API.LoginRequest();
		loginRequest.RegistrationId = Account.Instance.RegistrationId;

		var requester = new API.Requester();
		requester.Add(loginRequest)
			.Done(res => {
				loginFailedCount = 0;
				var loginResponse = (API.LoginResponse)res;

				SingletonMonoBehaviour<UserService>.Instance.Prepare(loginResponse);
				Account.Instance.MigrationCode = loginResponse.MigrationCode;
				RegisterCommonRequest();

				SingletonMonoBehaviour<BugsnagService>.Instance.RegisterUser();
				AchievementHelper.UnlockAchievements(SingletonMonoBehaviour<UserService>.Instance);

				ChangeLoginState (LoginState.UpdateUserParameter);
			})
			.Fail(res => {
				var errorResponse = res as API.ErrorResponse;
				if(errorResponse.Code != 403 && errorResponse.Code != 404 && errorResponse.Code != 900){
					++ this.loginFailedCount;
				}

				if(loginFailedCount >= LOGIN_FAILED_LIMIT) {
					string title = "ログイン失敗";
					string body = string.Format(
						"{0}回連続でログインに失敗しました。\n問い合わせをしますか？\n\nキャンセルを押すとゲームを終了します。",
						LOGIN_FAILED_LIMIT
					);

					Popup.Instance.Confirm(body, title)
						.Done(() => {
							Mailer mailer = new Mailer("LoginFailed");
							mailer.ReplaceTag(
								"body", "{名前}",
								SingletonMonoBehaviour<UserService>.Instance.Player != null ? SingletonMonoBehaviour<UserService>.Instance.Player.Name : string.Empty
							);
							mailer.ReplaceTag("body", "{機種}", SystemInfo.deviceModel);
							mailer.ReplaceTag("body", "{バージョン}", Setting.Instance.ClientVersion);
							mailer.Send(Setting.Instance.InquiryAddress);

							Application.Quit();
						})
						.Fail(() => {
							Application.Quit();
						});
				}else{
					ChangeLoginState (LoginState.Login);
				}
			});

		requester.StartWithoutCommon();
	}

	public void UpdateUserParameter(){
		var requester = new API.Requester ();

		var gachaInfoRequest		= new API.GachaInfoRequest();
		gachaInfoRequest.IsLogin	= true;

		requester.Add(gachaInfoRequest)
			.Done(
				res => {
					var gachaRes = (API.GachaInfoResponse)res;
					SingletonMonoBehaviour<UserService>.Instance.PrepareGachas(gachaRes);
				}
			);

		var itemList 				= new API.ItemListRequest();
		requester.Add(itemList)
			.Done(
				res => {
					SingletonMonoBehaviour<UserService>.Instance.PrepareItemList(((API.ItemListResponse)res).Items);
				}
			);

		var fetchRegaliaMasters		 = new API.FetchRegaliasRequest();
		requester.Add(fetchRegaliaMasters)
			.Done(
				res => {
					var fetchRegaliaMastersRes = res as API.FetchRegaliasResponse;
					SingletonMonoBehaviour<UserService>.Instance.UpdateRegaliaMasterFromResponse(fetchRegaliaMastersRes.RegaliaMasters);
					SingletonMonoBehaviour<UserService>.Instance.UpdateRegaliaFromResponse(fetchRegaliaMastersRes.Regalias);
				}
			);

		var fetchRegaliaConsts		 = new API.FetchRegaliaConstsRequest();
		requester.Add(fetchRegaliaConsts)
			.Done(
				res => {
					var fetchRegaliaConstsRes = res as API.FetchRegaliaConstsResponse;
					SingletonMonoBehaviour<UserService>.Instance.UpdateRegaliaConstsFromResponse(fetchRegaliaConstsRes);
				}
			);

		var assetReq				= new API.AssetInfosRequest();
		assetReq.DeviceTypeId		= (int)Account.Instance.Device;
		assetReq.AssetBundleHost	= Setting.Instance.AssetBundleHost;
		requester.Add(assetReq)
			.Done(
				res => {
					var assetRes = (API.AssetInfosResponse)res;
					SingletonMonoBehaviour<ResourceService>.Instance.PrepareMasterAssetPaths(assetRes);
					SingletonMonoBehaviour<ResourceService>.Instance.Prepare(assetRes);
					// Preload BGM for opening
					SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetBgm("opening"));
					SingletonMonoBehaviour<ResourceService>.Instance.Fetch(LoadingManager.Param.None);
				}
			);
			
		var guildStatus				= new API.GuildStatusRequest();
		requester.Add(guildStatus)
			.Done(
				res => {
					SingletonMonoBehaviour<UserService>.Instance.PrepareGuildStatus(res as API.GuildStatusResponse);
				}
			);

		var poolBonus				= new API.PoolBonusRequest();
		requester.Add(poolBonus)
			.Done(
				res => {
					SingletonMonoBehaviour<UserService>.Instance.PreparePoolBonus(res as API.PoolBonusResponse);
				}
			);

		var userTopic				= new API.UserTopicListRequest();
		requester.Add(userTopic)
			.Done(
				res => {
					SingletonMonoBehaviour<UserService>.Instance.PrepareUserTopic(res as API.UserTopicListResponse);
				}
			);

		var eventMap				= new API.EventListRequest();
		requester.Add(eventMap)
			.Done(
				res => {
					SingletonMonoBehaviour<UserService>.Instance.PrepareEventMap(res as API.EventListResponse);
				}
			);

		var bannerList				= new API.BannerListRequest();
		requester.Add(bannerList)
			.Done(
				res => {
					SingletonMonoBehaviour<UserService>.Instance.PrepareBanners(res as API.BannerListResponse);
				}
			);

		var tips					= new API.ReadTipsRequest();
		requester.Add(tips)
			.Done(
				res => {
					SingletonMonoBehaviour<TipService>.Instance.PrepareTips(res as API.ReadTipsResponse);
				}
			);

		var mypageAnimation				= new API.MypageAnimationAssetNameRequest();
		requester.Add(mypageAnimation)
			.Done(
				res => {
					SingletonMonoBehaviour<UserService>.Instance.PrepareMyPageAnimaiton(res as API.MypageAnimationAssetNameResponse);
				}
			);

		var mypageSpecialBgm				= new API.MypageSpecialBgmRequest();
		requester.Add(mypageSpecialBgm)
			.Done(
				res => {
					SingletonMonoBehaviour<UserService>.Instance.PrepareMyPageBgm(res as API.MypageSpecialBgmResponse);
				}
			);

		var fukubukuros 				= new API.FetchFukubukurosRequest();
		requester.Add(fukubukuros)
			.Done(res => {
				SingletonMonoBehaviour<UserService>.Instance.UpdateFukubukuroFromResponse(res as API.FetchFukubukurosResponse);
			});

		SingletonMonoBehaviour<UserService>.Instance.RegisterPrepareStampsRequest(requester);
		SingletonMonoBehaviour<UserService>.Instance.RegisterPrepareBgMusicItemRequest(requester);
		requester.Start()
			.Done(() => {
				ChangeLoginState(LoginState.PreparePurchase);
			})
			.Fail(() => {
				ChangeLoginState(LoginState.UpdateUserParameter);
			});
	}

	private void PreparePurchase(){
		PurchasePlugin plug = GameObject.Find ("App").GetComponent<PurchasePlugin>();
		plug.Prepare().Done(
			(receipt) => {
				LoginState nextState = LoginState.PrepareTutorial;
				if(string.IsNullOrEmpty(receipt)){
					ChangeLoginState(nextState);
				}else{
					receipt = Singleton<ConvertUtil>.Instance.EncodeUrlSafeBase64 (receipt);
					var purchaseRequest 		= new API.PurchaseRequest ();
					purchaseRequest.Receipt 	= receipt;
					purchaseRequest.DeviceTypeId= (int)Account.Instance.Device;
					var requester = new API.Requester();
					requester.Add(purchaseRequest)
						.Done(res => {
							var resp = (API.PurchaseResponse)(res);
							Account.Instance.AmountOfMonth = resp.AmountOfMonth;
							SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(resp.Wallet);
							string title    = "完了";
							string body     = "ルナストーン {0} 個を獲得して、\n所持数が {1} 個になりました。\n以前に購入されて、取得に失敗していたルナストーンです。";
							body            = string.Format(body, resp.Count, SingletonMonoBehaviour<UserService>.Instance.Player.Wallet.Count);
							SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
							Popup.Instance.Message(body, title)
								.Done(() => {
									SingletonMonoBehaviour<LoadingManager>.Instance.Show();
									ChangeLoginState(nextState);
								});
						})
						.Fail(() => {
							string title    = "失敗";
							string body     = "購入されていたルナストーンの取得に失敗しました。\n恐れ入りますがサポートまでご連絡ください。";
							SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
							Popup.Instance.Message(body, title)
								.Done(() => {
									SingletonMonoBehaviour<LoadingManager>.Instance.Show();
									ChangeLoginState(nextState);
								});
						});
					requester.Start();
				}
			}
		);
	}

	private void PrepareTutorial(){
		if (!SingletonMonoBehaviour<UserService>.Instance.Player.IsTutorial) {
			SingletonMonoBehaviour<TutorialService> .Instance.Prepare();
			ChangeLoginState( LoginState.Completed );
		} else {
			var currentTutorial					= new API.TutorialCurrentRequest();
			currentTutorial.TutorialStep		= (int)TutorialUtility.GetTutorialStep();
			API.Requester.StartWith(currentTutorial).Done(res => {
				SingletonMonoBehaviour<TutorialService> .Instance.Prepare(res as API.TutorialCurrentResponse);
				ChangeLoginState( LoginState.Completed );
			}).Fail(_ => {
				ChangeLoginState( LoginState.PrepareTutorial );
			});
		}
	}

	private void PreloadAssets(){
		SingletonMonoBehaviour<ResourceService>.Instance.PreFetch().Done(() => {
			ChangeLoginState(LoginState.Completed);
		});
	}

	private void CheckMigrationData(){
		var checkMigrationRequest = new API.CheckMigrationRequest();
		checkMigrationRequest.PlatformId = SingletonMonoBehaviour<SocialPlatformService>.Instance.GetPlatformId();
		checkMigrationRequest.DeviceTypeId = (int)Account.Instance.Device;

		var requester = new API.Requester();
		requester.Endpoint = "api/signup";
		requester.ClientId = Account.Instance.DeviceIdHash;
		requester.Add(checkMigrationRequest)
			.Done(res => {
				var checkMigrationResponse = (API.CheckMigrationResponse)res;
				if (checkMigrationResponse.CanMigrate) {
					migrationClientId = checkMigrationResponse.ClientId;
					ChangeLoginState (LoginState.ConfirmMigrationData);
				} else {
					ChangeLoginState (LoginState.SignUp);
				}
			})
			.Fail(res => {
				ChangeLoginState (LoginState.CheckMigrationData);
			});

		requester.StartWithoutCommon();
	}

	private void ConfirmMigrationData(){
		string title    = "引き継ぎ確認";
		string body     = "引き継ぎデータがあります。\nデータを引き継ぎますか？";
		Popup.Instance.Confirm (body, title)
			.Done (() => {
				migrationType = MigrationType.Platform;
				ChangeLoginState (LoginState.SignUp);
			})
			.Fail (() => {
				string bodyFail = "引き継ぎを行わずにゲームを開始すると、\n以前のプレイデータは削除されますが\nよろしいですか？\nキャンセルを押すとゲームを終了します。";
				Popup.Instance.Confirm(bodyFail, title).Done (() => {
					ChangeLoginState( LoginState.ConfirmMigrationCode );
				}).Fail (() => {
					ChangeLoginState( LoginState.ConfirmMigrationData );
				});
			});
	}

	private void SignUpOrMigrate(){
		var oldClientId		= BLANK_WORD;
		var willMigrate		= false;
		var platformId		= SingletonMonoBehaviour<SocialPlatformService>.Instance.GetPlatformId();

		//引き継ぎの場合
		if (migrationType == MigrationType.Platform) {
			byte[] encryptedText = Singleton<ConvertUtil>.Instance.DecodeUrlSafeBase64(migrationClientId);
			var combinedString	 = string.Format("{0}&{1}", Account.Instance.DeviceIdHash, platformId);
			var md5				 = Singleton<ConvertUtil>.Instance.EncodeMD5(combinedString);
			var keyBytes		 = Singleton<CipherUtil>.Instance.GenerateKey(md5);
			var bytes			 = Singleton<CipherUtil>.Instance.DecryptAES256CBC(keyBytes, encryptedText);
			oldClientId			 = System.Text.Encoding.UTF8.GetString(bytes);
			willMigrate			 = true;
		}
		SignUpCore(platformId, oldClientId, willMigrate);
	}

	private void SignUpCore(string platformId, string oldClientId, bool willMigrate) {
		var clientId			= Account.Instance.GenerateGuid();
		var deviceId			= Account.Instance.DeviceIdHash;

		var signUpRequest 				= new API.SignUpRequest ();
		signUpRequest.PlatformId		= platformId;
		signUpRequest.DeviceTypeId		= (int)Account.Instance.Device;
		signUpRequest.OldClientId		= oldClientId;
		signUpRequest.ClientId			= clientId;
		signUpRequest.Migrate			= willMigrate;
		signUpRequest.DeviceId			= deviceId;

		var requester				= new API.Requester();
		requester.Endpoint			= "api/signup";
		requester.ClientId			= clientId;
		requester.Add(signUpRequest)
			.Done(
				res => {
					var response= (API.SignUpResponse)res;
					UpdateAccount(response.ClientId, response.Secret, oldClientId);
					ChangeLoginState (LoginState.Login);
				})
			.Fail(
				res => {
					var errorResponse = (API.ErrorResponse)res;
					string titleCreatingAccount = "アカウント作成失敗";
					string body                 = errorResponse.Message;
					Popup.Instance.Alert(body, titleCreatingAccount).Always(
						() => {
							ChangeLoginState(LoginState.SignUp);
						}
					);
				});

		requester.StartWithoutCommon();
	}

	private void OnLoginComplete() {
		if(loginDeferred != null) {
			loginDeferred.Resolve();
			loginDeferred = null;
		}
	}
	#endregion

	#region 引き継ぎ処理

	private Promise MigrateWithCode(string code, string password) {
		var deferred			= new Deferred();
		Account.Instance.Lock ();

		var clientId			= Account.Instance.GenerateGuid();
		var deviceId			= Account.Instance.DeviceIdHash;
		var deviceTypeId		= (int)Account.Instance.Device;
		var platformId			= SingletonMonoBehaviour<SocialPlatformService>.Instance.GetPlatformId();

		var migrationRequest				= new API.MigrateWithCodeRequest();
		migrationRequest.Code				= code;
		migrationRequest.HashedPassword 	= Singleton<ConvertUtil>.Instance.EncodeMD5(password);
		migrationRequest.ClientId			= clientId;
		migrationRequest.PlatformId			= platformId;
		migrationRequest.DeviceId			= deviceId;
		migrationRequest.DeviceTypeId		= deviceTypeId;
		var requester						= new API.Requester();
		requester.Endpoint					= "api/signup";
		requester.ClientId					= clientId;
		requester.Add(migrationRequest)
			.Done ((res) => {
				var migrationResponse = (API.MigrateWithCodeResponse)(res);
				UpdateAccount(migrationResponse.ClientId, migrationResponse.Secret, BLANK_WORD);

				Account.Instance.UnLock ();

				ClearPrefs ();

				string title	= "引き継ぎ成功";
				string body		= "引き継ぎコードを使用したデータの引き継ぎに成功しました。";
				Popup.Instance.Message (body, title)
					.Done (() => {
						deferred.Resolve ();
					});
			})
			.Fail((res) => {
				Account.Instance.UnLock ();
				deferred.Reject ();
			});

		requester.StartWithoutCommon();

		return deferred.Promise();
	}

	private void UpdateAccount(string clientId, string encodedSecret, string oldClientId){
		byte[] encryptedText = Singleton<ConvertUtil>.Instance.DecodeUrlSafeBase64(encodedSecret);
		string combinedString = string.Format("{0}&{1}", clientId, oldClientId);
		string md5 = Singleton<ConvertUtil>.Instance.EncodeMD5(combinedString);
		byte[] keyBytes = Singleton<CipherUtil>.Instance.GenerateKey(md5);
		byte[] bytes = Singleton<CipherUtil>.Instance.DecryptAES256CBC(keyBytes, encryptedText);
		var decodedClientId		= System.Text.Encoding.UTF8.GetString(bytes);

		Account.Instance.Id		= clientId;
		Account.Instance.Secret	= decodedClientId;
		Account.Instance.Save();
		SingletonMonoBehaviour<BugsnagService>.Instance.RegisterAccount();
	}

	private void ClearPrefs(){
		Singleton<PrefsUtil>.Instance.ClearFavoriteStampData ();
		Singleton<PrefsUtil>.Instance.ClearFavoriteStampSettingMissionFlag ();
		Singleton<PrefsUtil>.Instance.Delete (UserService.CHECKED_AT_KEY);
		Singleton<PrefsUtil>.Instance.Delete (StampPage.STAMP_HISTORY_KEY);

		Singleton<PrefsUtil>.Instance.Save ();
	}
	#endregion

	#region 共通リクエスト
	private void RegisterCommonRequest() {
		var request				= new API.CommonRequest();
		request.ClientVersion	= Setting.Instance.ClientVersion;
		request.ServerVersion	= SingletonMonoBehaviour<UserService>.Instance.ServerVersion;

		SingletonMonoBehaviour<RequesterService>.Instance.RegisterCommonRequest(request)
			.Done(res => {
				var response				= (API.CommonResponse)res;
				TimeTools.Prepare			(TimeTools.TimeAt(response.ServerTime));
				Account.Instance.IsReviewer	= response.IsReviewVersion;
				SingletonMonoBehaviour<UserService>.Instance.PrepareBadge(response);
				SingletonMonoBehaviour<UserService>.Instance.PrepareLocalNotifications(response);

				// ゲームのバージョンが最新ではない場合、アラートを出して、ストアに誘導する
				if(response.IsClientUpdate) {
					string title    = "更新のお願い";
					string body     = "新しいバージョンが公開されました。\nお手数ですが更新していただくよう\nお願いします。";
					Popup.Instance.Message(body, title).Done(() => {
						Application.OpenURL(Setting.Instance.StoreURL);
						Application.Quit();
					});
				}
			});
	}
	#endregion

	private void FailedCreatingAccount(){
		string title		= "エラー";
		string body			= "アカウント作成中に問題が発生しました。お手数ですがもう一度お試しください。";
		Popup.Instance.Alert(body, title).Always(() => {
			Application.Quit();
		});
	}

	public Promise ConfirmMigration(){
		var deferred		= new Deferred();

		string title		= "引き継ぎ確認";
		string body			= "引き継ぎコードを使って\nデータを引き継ぎますか？";
		Popup.Instance.Confirm(body, title)
			.Then(() => {
				return TakeOverPopup.Instance.Open();
			})
			.Then(inputInfo => {
				return MigrateWithCode(inputInfo.MigrationCode, inputInfo.Password);
			})
			.Done(() => {
				deferred.Resolve();
			})
			.Fail(() => {
				deferred.Reject();
			});

		return deferred;
	}

	public static void BackToTitle(){
		SingletonMonoBehaviour<ObjectPoolService>.Instance.Clear();
		SingletonMonoBehaviour<ResourceService>.Instance.Teardown();
		SingletonMonoBehaviour<Initializer>.Instance.Teardown();
		SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);
		AppController.SwitchController("MainController", null, _ => {
			SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
		});
	}

	public static void RestartApplication() {
		SceneManager.LoadScene("Main");
	}

	public static void ConfirmApplicationQuit() {
		string body = "アプリケーションを終了しますか？";
		Popup.Instance.Confirm(body).Done(() => {
			Quit();
		});
	}

	public static void Quit() {
		Application.Quit();
	}
}
