namespace DMCStack.MediaServer
{
    /// <summary>
    /// Told by the server manager about the media servers it finds and loses.
    /// </summary>
    public interface IServerManagerCallback
    {
        void ServerAdded(Server server);
        void ServerRemoved(Server server);
        void ServerSearchComplete();
    }
}
