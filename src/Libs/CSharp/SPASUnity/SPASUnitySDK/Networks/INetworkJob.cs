namespace SPASUnity.Networks
{
    using System.Collections;

    /// <summary>
    /// A job of the network queue: DoJob posts and waits for the answer, Process hands it to the callbacks.
    /// </summary>
    public interface INetworkJob
    {
        IEnumerator DoJob();

        void Process();
    }
}
