/*
 * Asks an update server for the newest version and its download address, and can be yielded from a
 * Unity coroutine. The constructor builds the request path from the endpoint and local version and
 * creates the inner iterator, but nothing is sent until the caller first calls MoveNext. Each
 * request carries a minute-precision UTC timestamp and a signature over the lowercased path and
 * that timestamp. Once MoveNext returns false, either Error is set or RetrievedResponseData holds
 * the parsed reply.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Game.Base
{
    public class WaitForUpdateInfoDownload : IEnumerator
    {
        public class ResponseData
        {
            public string latestVersion;
            public string latestVersionURL;
        }

        public ResponseData RetrievedResponseData { get; private set; }
        public bool Error { get; private set; }
        public object Current { get; private set; }

        IEnumerator versionRequestEnumerator;

        string endpoint;

        // Base address of the update server: env var GAME_UPDATE_SERVER_URL, else a local address; settable.
        public static string TARGET_URL = System.Environment.GetEnvironmentVariable("GAME_UPDATE_SERVER_URL") ?? "http://127.0.0.1:8089/knights";

        public WaitForUpdateInfoDownload(string endpoint, int localVersion)
        {
            // Example: endpoint "/version" and localVersion 12 give "/version/12", which is
            // appended to TARGET_URL, so endpoint needs its leading slash.
            this.endpoint = endpoint + "/" + localVersion;
            versionRequestEnumerator = RequestUpdateVersion();
        }

        public bool MoveNext()
        {
            return versionRequestEnumerator.MoveNext();
        }

        public void Reset()
        {
            versionRequestEnumerator.Reset();
        }

        IEnumerator RequestUpdateVersion()
        {
            UnityWebRequest connection = null;

            connection = UnityWebRequest.Get(TARGET_URL + endpoint);
            connection.SetRequestHeader("Content-Type", "application/json");

            // The signed string and the tstamp header share this one value; the format drops the
            // seconds.
            System.DateTime nowAsISO = System.DateTime.UtcNow;
            nowAsISO = System.DateTime.SpecifyKind(nowAsISO, System.DateTimeKind.Utc);
            string timeString = nowAsISO.ToString("yyyy-MM-dd'T'HH:mm'Z'");


            // The signature covers the lowercased path, while the URL keeps the path's original
            // case.
            string signature = GenerateSignature(endpoint.ToLower(), timeString);

            connection.SetRequestHeader("tstamp", timeString);
            connection.SetRequestHeader("signature", signature);

            connection.timeout = 5;

            yield return connection.Send();

            // Yields once per MoveNext until the request completes.
            while (!connection.isDone)
            {
                yield return true;
            }

            if (connection.isError)
            {
                Debug.Log("error " + connection.error + " url " + connection.url);
                Error = true;
            }
            else
            {
                Debug.Log("downloaded : " + connection.downloadHandler.data.Length + " bytes");
                Debug.Log(connection.downloadHandler.text + " url " + connection.url);

                // A parse exception sets Error and leaves RetrievedResponseData null; JSON that
                // lacks a field leaves that field null.
                try
                {
                    RetrievedResponseData = JsonUtility.FromJson(connection.downloadHandler.text, typeof(ResponseData)) as ResponseData;
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                    Error = true;
                }
                
                if (RetrievedResponseData != null)
                {
                    Debug.Log("latest version " + RetrievedResponseData.latestVersion);
                    Debug.Log("download url " + RetrievedResponseData.latestVersionURL);
                }
            }
        }


        /// <summary>
        /// HMAC-MD5 of the UTF-8 text "endpoint:timestamp", Base64-encoded; the 16-byte hash always
        /// becomes a 24-character string.
        /// </summary>
        private static string GenerateSignature(string endpoint, string ISOTimestamp)
        {
            string secretApiKey = "<API_SECRET_KEY>";
            HMACMD5 hmacEncryptor = new HMACMD5(System.Text.Encoding.UTF8.GetBytes(secretApiKey));

            string signParam = string.Format("{0}:{1}", endpoint, ISOTimestamp);

            string signature = System.Convert.ToBase64String(hmacEncryptor.ComputeHash(System.Text.Encoding.UTF8.GetBytes(signParam)));

            return signature;
        }
    }
}
