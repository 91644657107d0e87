namespace CommonComponent.Multiplayer
{
    /// <summary> An object that packs itself into bytes for the sync packet and unpacks from them. </summary>
    public interface IPackObject
    {
        byte[] PackData();
        void UnPack(byte[] btArray);
    }
}
