namespace SPASUnity.Networks
{
    using SPASProtocol;
    using SPASProtocol.Utility;
    using System;
    using System.Collections;

    /// <summary>
    /// One request: posts the encoded packet (base64 protobuf) as the form field "data" and decodes the answer
    /// (base64 protobuf) to U. The way of posting is the subclass's.
    /// </summary>
    public abstract class NetworkJob<T, U> : INetworkJob where T: IEncodable, IClientToServerPacket where U: class, IPacket, new()
    {
        public const string kDataField = "data";

        private string m_url;
        private T m_requestPacket;
        private Action<U> m_onSuccessed;
        private Action<string> m_onFailed;
        private bool m_isDirectProcess;
        private float m_timeOut;
        private U m_result;
        private string m_error;

        public NetworkJob(string url, T requestPacket, Action<U> OnSuccessed, Action<string> OnFailed, bool isDirectProcess, float timeOut)
        {
            this.m_url = url;
            this.m_requestPacket = requestPacket;
            this.m_onSuccessed = OnSuccessed;
            this.m_onFailed = OnFailed;
            this.m_isDirectProcess = isDirectProcess;
            this.m_timeOut = timeOut;
        }

        public IEnumerator DoJob()
        {
            IEnumerator posting = this.post(this.m_url, kDataField, Convert.ToBase64String(this.m_requestPacket.Encode()), this.m_timeOut);
            while (posting.MoveNext())
            {
                yield return posting.Current;
            }
            if (this.m_isDirectProcess)
            {
                this.Process();
            }
        }

        public void Process()
        {
            if (null != this.m_result)
            {
                this.m_onSuccessed(this.m_result);
            }
            else
            {
                this.m_onFailed(this.m_error);
            }
        }

        protected abstract IEnumerator post(string url, string dataFields, string postData, float timeOut);

        protected void onPostSuccessed(string text)
        {
            try
            {
                this.m_result = ProtobufUtility.Deserialize<U>(Convert.FromBase64String(text));
            }
            catch (Exception e)
            {
                this.m_error = e.Message;
            }
        }

        protected void onPostFailed(string error)
        {
            this.m_error = error;
        }
    }
}
