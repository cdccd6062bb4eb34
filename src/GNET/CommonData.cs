namespace GNET
{
    /// <summary>When a protocol arrived: local milliseconds since 1970.</summary>
    public class SyncInfo
    {
        public long RecvTime;
    }

    /// <summary>One protocol received from the server: its payload and when it arrived.</summary>
    public class CommonData
    {
        readonly Common.OctetsStream data;

        public SyncInfo Syncinfo { get; private set; }

        public CommonData(Common.OctetsStream data)
        {
            this.data = data;
            Syncinfo = new SyncInfo { RecvTime = ECTimeManager.GetMillisecondsFromEpoch() };
        }

        public Common.OctetsStream GetData() { return data; }
    }
}
