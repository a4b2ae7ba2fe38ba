using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using WelmeLin.Utils;

namespace WelmeLin.Http
{
    /// <summary>
    /// Sends requests through the shared singleton and only logs the response text or the error.
    /// </summary>
    public class HttpRequester : Singleton<HttpRequester>
    {
        public void GetRequest(string baseUrl, string requestUrl, Dictionary<string, string> headers)
        {
            // A null body makes WWW issue a GET; passing form data makes it a POST.
            WWW www = new WWW(FormUrl(baseUrl, requestUrl), null, headers);
            // Started by name so it runs on this instance.
            StartCoroutine("Response", www);
        }

        public void PostRequest(string baseUrl, string requestUrl, Dictionary<string, string> headers, WWWForm form)
        {
            WWW www = new WWW(FormUrl(baseUrl, requestUrl), form.data, headers);
            StartCoroutine("Response", www);
        }

        private string FormUrl(string baseUrl, string requestUrl)
        {
            // Plain concatenation: any slash between base and path must already be in one of the
            // strings.
            return baseUrl + requestUrl;
        }

        private IEnumerator Response(WWW www)
        {
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                var result = www.text;
                Debug.Log(result);
            }
            else
            {
                Debug.Log(www.error);
            }
        }
    }
}
