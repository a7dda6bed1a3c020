namespace SPASUnity.Networks
{
    using SPASProtocol;
    using System;
    using System.Collections;
    using UnityEngine;

    public class WWWPostJob<T, U> : NetworkJob<T, U> where T: IEncodable, IClientToServerPacket where U: class, IPacket, new()
    {
        public WWWPostJob(string url, T requestPacket, Action<U> OnSuccessed, Action<string> OnFailed, bool isDirectProcess = false, float timeOut = 10f) : base(url, requestPacket, OnSuccessed, OnFailed, isDirectProcess, timeOut)
        {
        }

        protected override IEnumerator post(string url, string dataFields, string postData, float timeOut)
        {
            WWWForm form = new WWWForm();
            form.AddField(dataFields, postData);
            WWW www = new WWW(url, form);
            float timer = 0f;
            bool isTimeout = false;
            while (!www.isDone)
            {
                if (timer > timeOut)
                {
                    isTimeout = true;
                    break;
                }
                timer += Time.deltaTime / Mathf.Clamp(Time.timeScale, 1f, Time.timeScale);
                yield return null;
            }
            if (isTimeout)
            {
                this.onPostFailed("timeout");
            }
            else if (www.error == null)
            {
                this.onPostSuccessed(www.text);
            }
            else
            {
                this.onPostFailed(www.error);
            }
        }
    }
}
