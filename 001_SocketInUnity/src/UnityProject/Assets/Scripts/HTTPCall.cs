/*
 * A Unity component that sends JSON POST requests. The component instance that ran Awake most
 * recently is exposed through Instance. MakeHTTPCall serializes the dictionary with
 * Newtonsoft.Json and uploads it with WebClient, blocking the caller until the response arrives.
 * It then passes the UTF-8 response text to the optional callback. Any failure is only logged, and
 * the callback is not invoked.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

using UnityEngine;
using CommonLib;

namespace CommonLib
{
    public class HTTPCall : MonoBehaviour
	{
        private static HTTPCall instance;

        private void Awake()
        {
            // Instance is valid only between this Awake and OnDestroy.
            instance = this;
        }

        private void OnDestroy()
        {
            instance = null;
        }

        public static HTTPCall Instance {
            get {
                return instance;
            }
        }

        public void MakeHTTPCall(Dictionary<string, object> data, string urlPath, CommonUtils.GenericCallbackWithData httpCallback = null)
        {
            try
            {
                string encodedData = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                WebClient wc = new WebClient();
                wc.Headers.Add("content-type", "application/json");
                // UploadData is synchronous, so a call from Unity's main thread stalls the frame
                // until the server answers.
                string responseStr = Encoding.UTF8.GetString(wc.UploadData(urlPath, "POST", Encoding.UTF8.GetBytes(encodedData)));

                if (httpCallback != null)
                {
                    httpCallback(responseStr);
                }
            }
            catch (Exception e)
            {
                Debug.Log("HTTP Exception : " + e.Message);
            }
        }
    }
}
