namespace ZalriLio.Legacy.Serialization
{
    /// <summary>
    /// An object that writes itself through an <see cref="ISerializeFormatter"/> and reads itself
    /// back, given the version it was written with.
    /// </summary>
    public interface IZalriLioSerializable
    {
        int Version { get; }

        void Serialize(ISerializeFormatter formatter);

        bool Deserialize(int versionId, ISerializeFormatter formatter);
    }
}
