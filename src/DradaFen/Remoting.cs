/*
 * Posts a class name, a method name and JSON-encoded parameters, plus optional file parts, as a
 * form to rootURL, then hands the reply to callbacks. Both Call overloads start the same coroutine
 * on the singleton, and exactly one callback runs with a Hashtable. Transport errors and replies
 * that do not decode to a JSON object produce an error table with success "false", status "error"
 * and a details string.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


namespace DradaFen
{
    public class Remoting : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake and read by both static Call overloads.
        /// </summary>
        public static Remoting instance;

        public bool debug = false;

        [HideInInspector]
        public string rootURL = string.Empty;            // The URL to the remoting page

        // Singleton
        void Awake()
        {
            // The first instance keeps itself and any later one destroys its GameObject at once.
            // DontDestroyOnLoad works only on root objects, so a parented instance is unloaded
            // along with its scene.
            if (instance == null)
            {
                instance = this;

                if (transform.parent == null)
                    DontDestroyOnLoad(gameObject);
            }
            else
            {
                DestroyImmediate(gameObject);
            }
        }

        public static void Call(string className, string method, Hashtable postParams, Action<Hashtable> successCallback, Action<Hashtable> errorCallback)
        {
            // Without an instance the call only logs, and neither callback runs.
            if (instance == null)
            {
                Debug.LogError("RemotingCSharp: No instance found.");
                return;
            }

            instance.StartCoroutine(instance.DoHTTPRequest(className, method, postParams, null, successCallback, errorCallback));
        }

        public static void Call(string className, string method, Hashtable postParams, List<BinaryParam> binaryParams, Action<Hashtable> successCallback, Action<Hashtable> errorCallback)
        {
            if (instance == null)
            {
                Debug.LogError("RemotingCSharp: No instance found.");
                return;
            }

            instance.StartCoroutine(instance.DoHTTPRequest(className, method, postParams, binaryParams, successCallback, errorCallback));
        }

        IEnumerator DoHTTPRequest(string className, string method, Hashtable postParams, List<BinaryParam> binaryParams, Action<Hashtable> successCallback, Action<Hashtable> errorCallback)
        {
            WWWForm form = new WWWForm();
            form.AddField("class", className);
            form.AddField("method", method);
            // All parameters travel as a single JSON string under the "params" field.
            form.AddField("params", JSON.Encode(postParams));

            if (binaryParams != null)
            {
                for (int t = 0; t < binaryParams.Count; t++)
                    form.AddBinaryData(binaryParams[t].fieldName, binaryParams[t].data, binaryParams[t].fileName, binaryParams[t].mimeType);
            }

            using WWW req = new WWW(rootURL, form);

            yield return req;

            if (!string.IsNullOrEmpty(req.error))
            {
                if (debug)
                    Debug.Log("RemotingCSharp: Request ERROR, " + req.error + ", " + req.text);

                Hashtable result = new Hashtable();
                result["success"] = "false";
                // The details combine the transport error with the response body, for example "404
                // Not Found, " followed by the page text.
                result["details"] = req.error + ", " + req.text;
                result["status"] = "error";

                errorCallback(result);
            }
            else
            {
                if (debug)
                    Debug.Log("RemotingCSharp: Request SUCCESS. JSON Result: " + req.text);

                // A JSON array or undecodable text is not a Hashtable, so it goes to errorCallback
                // along with the raw text.
                Hashtable result = JSON.Decode(req.text) as Hashtable;

                if (result != null)
                    successCallback(result);
                else
                    errorCallback(new Hashtable { { "success", "false" }, { "details", req.text }, { "status", "error" } });
            }
        }
    }

    public class BinaryParam
    {
        public string fieldName = string.Empty;
        public string fileName = string.Empty;
        public string mimeType = string.Empty;
        public byte[] data;

        /// <summary>
        /// By default the part is named picture.jpg with type image/jpeg. RegistrationForm passes
        /// its own values.
        /// </summary>
        public BinaryParam(string fieldName, byte[] data, string fileName = "picture.jpg", string mimeType = "image/jpeg")
        {
            this.fieldName = fieldName;
            this.fileName = fileName;
            this.mimeType = mimeType;
            this.data = data;
        }
    }

    public class ToolTip: MonoBehaviour
    {
    }
}
