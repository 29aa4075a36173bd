using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using MessagePack;
using Promises;
using UniRx;
using UnityEngine;

namespace API
{
    public class Requester
    {
        public static readonly string DEFAULT_ENDPOINT = "api";

        private class Entry
        {
            public Request Request;
            public Deferred<Response> Deferred;
        }

        private readonly List<Entry> entries = new List<Entry>();

        public string Endpoint { get; set; }

        public string ClientId { get; set; }

        public bool CanRetry { get; set; }

        public bool IsUsingPopupWhenError { get; set; }

        public LoadingManager.Param LoadingParam { get; set; }

        public Requester()
        {
            Endpoint = DEFAULT_ENDPOINT;
            IsUsingPopupWhenError = true;
            LoadingParam = LoadingManager.Param.Default;
        }

        public bool HasError { get; private set; }

        public bool HasRequest
        {
            get { return entries.Count > 0; }
        }

        public Promise<Response> Add(Request request)
        {
            var entry = new Entry { Request = request, Deferred = new Deferred<Response>() };
            entries.Add(entry);
            return entry.Deferred.Promise();
        }

        public IObservable<T> AddRequest<T>(Request request) where T : Response
        {
            var subject = new AsyncSubject<T>();
            Add(request)
                .Done(res => {
                    subject.OnNext((T)res);
                    subject.OnCompleted();
                })
                .Fail(res => subject.OnError(new ErrorResponseException(res as ErrorResponse)));
            return subject;
        }

        public Promise Start()
        {
            return Send(true);
        }

        public Promise StartWithoutCommon()
        {
            return Send(false);
        }

        public IObservable<UniRx.Unit> StartAsObservable()
        {
            var subject = new AsyncSubject<UniRx.Unit>();
            var error = default(ErrorResponse);
            foreach (var entry in entries)
            {
                entry.Deferred.Fail(res => error = error ?? res as ErrorResponse);
            }
            Start()
                .Done(() => {
                    subject.OnNext(UniRx.Unit.Default);
                    subject.OnCompleted();
                })
                .Fail(() => subject.OnError(new ErrorResponseException(error ?? new ErrorResponse())));
            return subject;
        }

        public static Promise<Response> StartWith(Request request, LoadingManager.Param param = null, bool canRetry = false)
        {
            var requester = new Requester();
            requester.LoadingParam = param ?? LoadingManager.Param.Default;
            requester.CanRetry = canRetry;
            var promise = requester.Add(request);
            requester.Start();
            return promise;
        }

        public static IObservable<T> StartWithAsObservable<T>(Request request, LoadingManager.Param param = null) where T : Response
        {
            var requester = new Requester();
            requester.LoadingParam = param ?? LoadingManager.Param.Default;
            var observable = requester.AddRequest<T>(request);
            requester.Start();
            return observable;
        }

        private Promise Send(bool withCommon)
        {
            var deferred = new Deferred();
            var batch = new List<Entry>(entries);
            var commons = withCommon ? SingletonMonoBehaviour<RequesterService>.Instance.CommonRequests : new List<RequesterService.CommonRequest>();

            var body = new Dictionary<string, object>();
            foreach (var entry in batch)
            {
                body[EndpointNameConverter.Convert(entry.Request.Endpoint)] = entry.Request.ToHash();
            }
            foreach (var common in commons)
            {
                body[EndpointNameConverter.Convert(common.Request.Endpoint)] = common.Request.ToHash();
            }

            var loading = SingletonMonoBehaviour<LoadingManager>.Instance;
            loading.Show(LoadingParam);
            SingletonMonoBehaviour<RequesterService>.Instance.StartCoroutine(Post(Pack(body), (hash, transportError) => {
                if (LoadingParam.IsVisible)
                {
                    loading.Hide();
                }
                Receive(hash, transportError, batch, commons, deferred, withCommon);
            }));
            return deferred.Promise();
        }

        private IEnumerator Post(byte[] body, Action<Dictionary<string, object>, ErrorResponse> onReply)
        {
            var headers = new Dictionary<string, string>();
            headers["Content-Type"] = "application/x-msgpack";
            headers["X-Client-Id"] = ClientId ?? Account.Instance.Id;
            if (Endpoint == DEFAULT_ENDPOINT)
            {
                headers["X-Signature"] = Singleton<ConvertUtil>.Instance.EncodeHMACSHA256(
                    System.Text.Encoding.UTF8.GetBytes(Account.Instance.Secret ?? string.Empty), body);
            }

            var www = new WWW(string.Format("{0}/{1}", Setting.Instance.ApiURL, Endpoint), body, headers);
            yield return www;

            if (!string.IsNullOrEmpty(www.error) && (www.bytes == null || www.bytes.Length == 0))
            {
                onReply(null, ErrorResponse.WWWError(new Exception(www.error)));
                yield break;
            }
            Dictionary<string, object> hash;
            try
            {
                hash = (Dictionary<string, object>)Unpack(www.bytes);
            }
            catch (Exception e)
            {
                onReply(null, ErrorResponse.ClientError(e));
                yield break;
            }
            onReply(hash, null);
        }

        private void Receive(Dictionary<string, object> hash, ErrorResponse transportError, List<Entry> batch,
            List<RequesterService.CommonRequest> commons, Deferred deferred, bool withCommon)
        {
            if (transportError != null)
            {
                if (IsUsingPopupWhenError && CanRetry)
                {
                    Popup.Instance.Confirm(ErrorTemplate.Timeout.Message, ErrorTemplate.Timeout.Title)
                        .Done(() => Send(withCommon).Done(() => deferred.Resolve()).Fail(() => deferred.Reject()))
                        .Fail(() => Reject(batch, transportError, deferred));
                    return;
                }
                ShowErrorThen(ErrorTemplate.Timeout.Title, ErrorTemplate.Timeout.Message, () => Reject(batch, transportError, deferred));
                return;
            }

            if (hash.ContainsKey("error"))
            {
                var batchError = ErrorResponse.CreateFromHash(hash);
                ShowErrorThen(batchError.Title, batchError.Message, () => Reject(batch, batchError, deferred));
                return;
            }

            foreach (var common in commons)
            {
                var code = EndpointNameConverter.Convert(common.Request.Endpoint);
                if (hash.ContainsKey(code))
                {
                    SingletonMonoBehaviour<RequesterService>.Instance.OnCommonResponse(common, Decode(common.Request.Endpoint, hash[code]));
                }
            }

            var responses = new List<Response>();
            ErrorResponse firstError = null;
            foreach (var entry in batch)
            {
                var code = EndpointNameConverter.Convert(entry.Request.Endpoint);
                var response = hash.ContainsKey(code) ? Decode(entry.Request.Endpoint, hash[code]) : ErrorResponse.BadRequest;
                responses.Add(response);
                if (firstError == null && response is ErrorResponse)
                {
                    firstError = (ErrorResponse)response;
                }
            }

            HasError = firstError != null;
            Action settle = () => {
                for (var i = 0; i < batch.Count; i++)
                {
                    if (responses[i] is ErrorResponse)
                    {
                        batch[i].Deferred.Reject(responses[i]);
                    }
                    else
                    {
                        batch[i].Deferred.Resolve(responses[i]);
                    }
                }
                if (firstError == null)
                {
                    deferred.Resolve();
                }
                else
                {
                    deferred.Reject();
                }
            };

            if (firstError != null)
            {
                ShowErrorThen(firstError.Title, firstError.Message, settle);
                return;
            }
            settle();
        }

        private void ShowErrorThen(string title, string message, Action then)
        {
            if (!IsUsingPopupWhenError)
            {
                then();
                return;
            }
            Popup.Instance.Message(message, title).Always(then);
        }

        private void Reject(List<Entry> batch, ErrorResponse error, Deferred deferred)
        {
            HasError = true;
            foreach (var entry in batch)
            {
                entry.Deferred.Reject(error);
            }
            deferred.Reject();
        }

        private static Response Decode(string endpoint, object value)
        {
            var hash = value as Dictionary<string, object>;
            if (hash != null && hash.ContainsKey("error"))
            {
                return ErrorResponse.CreateFromHash(hash);
            }
            var response = Response.Create(endpoint);
            try
            {
                response.FromHash(hash);
            }
            catch (Exception e)
            {
                return ErrorResponse.ClientError(e);
            }
            return response;
        }

        public static byte[] Pack(object value)
        {
            var buffer = new System.Buffers.ArrayBufferWriter<byte>();
            var writer = new MessagePackWriter(buffer);
            Write(ref writer, value);
            writer.Flush();
            return buffer.WrittenSpan.ToArray();
        }

        private static void Write(ref MessagePackWriter writer, object value)
        {
            if (value == null) { writer.WriteNil(); }
            else if (value is string) { writer.Write((string)value); }
            else if (value is byte[]) { writer.Write((byte[])value); }
            else if (value is bool) { writer.Write((bool)value); }
            else if (value is int) { writer.Write((int)value); }
            else if (value is long) { writer.Write((long)value); }
            else if (value is float) { writer.Write((float)value); }
            else if (value is double) { writer.Write((double)value); }
            else if (value is Enum) { writer.Write(Convert.ToInt64(value)); }
            else if (value is IDictionary)
            {
                var map = (IDictionary)value;
                writer.WriteMapHeader(map.Count);
                foreach (DictionaryEntry pair in map)
                {
                    writer.Write(pair.Key.ToString());
                    Write(ref writer, pair.Value);
                }
            }
            else if (value is IEnumerable)
            {
                var items = new List<object>();
                foreach (var item in (IEnumerable)value)
                {
                    items.Add(item);
                }
                writer.WriteArrayHeader(items.Count);
                foreach (var item in items)
                {
                    Write(ref writer, item);
                }
            }
            else { writer.Write(Convert.ToInt64(value)); }
        }

        public static object Unpack(byte[] bytes)
        {
            var reader = new MessagePackReader(bytes);
            return Read(ref reader);
        }

        private static object Read(ref MessagePackReader reader)
        {
            switch (reader.NextMessagePackType)
            {
                case MessagePackType.Nil:
                    reader.ReadNil();
                    return null;
                case MessagePackType.Boolean:
                    return reader.ReadBoolean();
                case MessagePackType.Integer:
                    var number = reader.ReadInt64();
                    if (number >= int.MinValue && number <= int.MaxValue)
                    {
                        return (int)number;
                    }
                    return number;
                case MessagePackType.Float:
                    return (float)reader.ReadDouble();
                case MessagePackType.String:
                    return reader.ReadString();
                case MessagePackType.Binary:
                    return reader.ReadBytes().Value.ToArray();
                case MessagePackType.Array:
                    var count = reader.ReadArrayHeader();
                    var list = new List<object>(count);
                    for (var i = 0; i < count; i++)
                    {
                        list.Add(Read(ref reader));
                    }
                    return list;
                case MessagePackType.Map:
                    var size = reader.ReadMapHeader();
                    var map = new Dictionary<string, object>(size);
                    for (var i = 0; i < size; i++)
                    {
                        var key = Read(ref reader);
                        map[key == null ? string.Empty : key.ToString()] = Read(ref reader);
                    }
                    return map;
                default:
                    reader.Skip();
                    return null;
            }
        }
    }
}
