using System;
using System.Collections.Generic;
using MessagePack;
using UniRx;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class RequesterTests
	{
		readonly GameFixture game;

		public RequesterTests(GameFixture game)
		{
			this.game = game;
			game.Reset();
		}

		/// <summary>Signs a new client up the way Initializer.SignUpCore and UpdateAccount do.</summary>
		internal static void SignUp()
		{
			var clientId = Account.Instance.GenerateGuid();
			var requester = new API.Requester { Endpoint = "api/signup", ClientId = clientId };
			API.SignUpResponse response = null;
			var promise = requester.Add(new API.SignUpRequest {
				ClientId = clientId, OldClientId = "-", DeviceId = Account.Instance.DeviceIdHash,
				DeviceTypeId = (int)Account.Instance.Device, PlatformId = string.Empty,
			}).Done(res => response = (API.SignUpResponse)res);
			requester.StartWithoutCommon();
			GameFixture.Wait(promise);

			var key = Singleton<CipherUtil>.Instance.GenerateKey(Singleton<ConvertUtil>.Instance.EncodeMD5(response.ClientId + "&-"));
			var secret = Singleton<CipherUtil>.Instance.DecryptAES256CBC(key, Singleton<ConvertUtil>.Instance.DecodeUrlSafeBase64(response.Secret));
			Account.Instance.Id = response.ClientId;
			Account.Instance.Secret = System.Text.Encoding.UTF8.GetString(secret);
		}

		[Fact]
		public void BatchReturnsEachTypedResponseDecoded()
		{
			SignUp();
			var requester = new API.Requester();
			API.LoginResponse login = null;
			API.ItemListResponse items = null;
			requester.Add(new API.LoginRequest()).Done(res => login = (API.LoginResponse)res);
			requester.Add(new API.ItemListRequest()).Done(res => items = (API.ItemListResponse)res);
			var resolved = false;
			GameFixture.Wait(requester.StartWithoutCommon().Done(() => resolved = true));

			Assert.True(resolved);
			Assert.False(string.IsNullOrEmpty(login.User.Name));
			Assert.NotEmpty(login.Units);
			Assert.False(string.IsNullOrEmpty(login.Units[0].Id));
			Assert.NotEmpty(login.Parties);
			Assert.NotNull(items.Items);
		}

		[Fact]
		public void ServerErrorReachesFailAndObservableError()
		{
			var requester = new API.Requester { Endpoint = "api/signup", IsUsingPopupWhenError = false };
			API.ErrorResponse error = null;
			var promise = requester.Add(new API.MigrateWithCodeRequest { Code = "nosuchcode", HashedPassword = "x", ClientId = "c" })
				.Fail(res => error = (API.ErrorResponse)res);
			requester.StartWithoutCommon();
			GameFixture.Wait(promise);
			Assert.Equal(403, error.Code);
			Assert.False(string.IsNullOrEmpty(error.Message));

			SignUp();
			Exception raised = null;
			API.Requester.StartWithAsObservable<API.QuestResumeResponse>(new API.QuestResumeRequest { QuestSessionId = "none" })
				.Subscribe(_ => { }, e => raised = e);
			Assert.True(UnityEngine.Host.RunUntil(() => Popup.Instance.IsOpen, 10), "the error popup did not show");
			Assert.Null(raised);
			Popup.Instance.GetButton(Popup.ButtonType.OK).SendMessage("OnClick");
			Assert.True(UnityEngine.Host.RunUntil(() => raised != null, 10));
			Assert.IsType<API.ErrorResponseException>(raised);
			Assert.NotEqual(0, ((API.ErrorResponseException)raised).Response.Code);
		}

		[Fact]
		public void CommonRequestRidesAlongUnlessLeftOut()
		{
			SignUp();
			API.CommonResponse common = null;
			SingletonMonoBehaviour<RequesterService>.Instance
				.RegisterCommonRequest(new API.CommonRequest { ClientVersion = "1.0.0" })
				.Done(res => common = (API.CommonResponse)res);

			var without = new API.Requester();
			without.Add(new API.ItemListRequest());
			GameFixture.Wait(without.StartWithoutCommon());
			Assert.Null(common);

			var with = new API.Requester();
			with.Add(new API.ItemListRequest());
			GameFixture.Wait(with.Start());
			Assert.NotNull(common);
			Assert.NotEqual(0, common.ServerTime);
		}

		[Fact]
		public void RetryAfterATransportErrorResendsTheRequest()
		{
			SignUp();
			var port = game.Server.Port;
			API.ItemListResponse items = null;
			game.Server.Stop();
			try {
				API.Requester.StartWith(new API.ItemListRequest(), null, true).Done(res => items = (API.ItemListResponse)res);
				Assert.True(UnityEngine.Host.RunUntil(() => Popup.Instance.IsOpen, 10), "the retry popup did not show");
			} finally {
				game.Server.Start(port);
			}
			Popup.Instance.GetButton(Popup.ButtonType.OK).SendMessage("OnClick");
			Assert.True(UnityEngine.Host.RunUntil(() => items != null, 10));
		}

		[Fact]
		public void DecodingGivesTheTypesFromHashCastsTo()
		{
			var buffer = new System.Buffers.ArrayBufferWriter<byte>();
			var writer = new MessagePackWriter(buffer);
			writer.WriteMapHeader(6);
			writer.Write("int"); writer.Write(7);
			writer.Write("long"); writer.Write(5000000000L);
			writer.Write("float"); writer.Write(1.5);
			writer.Write("list"); writer.WriteArrayHeader(2); writer.Write(1); writer.Write("two");
			writer.Write("map"); writer.WriteMapHeader(1); writer.Write("a"); writer.Write(true);
			writer.Write("null"); writer.WriteNil();
			writer.Flush();

			var hash = (Dictionary<string, object>)API.Requester.Unpack(buffer.WrittenSpan.ToArray());
			Assert.IsType<int>(hash["int"]);
			Assert.IsType<long>(hash["long"]);
			Assert.Equal(1.5f, Assert.IsType<float>(hash["float"]));
			Assert.Equal(new List<object> { 1, "two" }, Assert.IsType<List<object>>(hash["list"]));
			Assert.True((bool)Assert.IsType<Dictionary<string, object>>(hash["map"])["a"]);
			Assert.True(hash.ContainsKey("null") && hash["null"] == null);
		}

		[Fact]
		public void RequestWithNestedCollectionsTravelsUnderShortKeys()
		{
			var request = new API.QuestResultRequest { ChainCount = 3, Cleared = true, QuestSessionId = "s" };
			request.ScoreData["players"] = new List<object> { new Dictionary<string, object> { { "score", 10 } } };
			request.SecretCodes.Add("code");

			var hash = (Dictionary<string, object>)API.Requester.Unpack(API.Requester.Pack(request.ToHash()));
			Assert.Equal(3, hash["a"]);
			Assert.Equal(true, hash["b"]);
			Assert.Equal("s", hash["f"]);
			var players = (List<object>)((Dictionary<string, object>)hash["j"])["players"];
			Assert.Equal(10, ((Dictionary<string, object>)players[0])["score"]);
			Assert.Equal(new List<object> { "code" }, hash["i"]);
			Assert.Empty((Dictionary<string, object>)hash["l"]);
		}
	}
}
