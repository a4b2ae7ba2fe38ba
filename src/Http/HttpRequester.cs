/*
 * GetRequest passes no body, while PostRequest passes the form's bytes, which makes WWW send a
 * POST. Both return only after the caller's thread has polled the request to completion.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using WelmeLin.Utils;

namespace WelmeLin.Http
{
    /// <summary>
    /// Sends requests through the shared singleton, logs the response text or the error, and hands the
    /// response text back once it has arrived.
    /// </summary>
    public class HttpRequester : Singleton<HttpRequester>
    {
        public string GetRequest(string baseUrl, string requestUrl, Dictionary<string, string> headers)
        {
            WWW www = new WWW(FormUrl(baseUrl, requestUrl), null, headers);
            // The coroutine stops at its first yield before ResponseText blocks, so its logging
            // and Dispose run on a later frame, after the text has been read.
            StartCoroutine("Response", www);
            return ResponseText(www);
        }

        public string PostRequest(string baseUrl, string requestUrl, Dictionary<string, string> headers, WWWForm form)
        {
            WWW www = new WWW(FormUrl(baseUrl, requestUrl), form.data, headers);
            StartCoroutine("Response", www);
            return ResponseText(www);
        }

        private static string ResponseText(WWW www)
        {
            while (!www.isDone)
            {
                System.Threading.Thread.Sleep(1);
            }

            return www.text;
        }

        private string FormUrl(string baseUrl, string requestUrl)
        {
            // Plain concatenation with no separator added: "api/" and "items" give "api/items",
            // while "api" and "items" give "apiitems".
            return baseUrl + requestUrl;
        }

        private IEnumerator Response(WWW www)
        {
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.text);
            }
            else
            {
                Debug.Log(www.error);
            }

            www.Dispose();
        }
    }
}
