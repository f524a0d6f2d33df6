namespace ZalriLio.Legacy.Serialization
{
    /// <summary>
    /// The medium an <see cref="IZalriLioSerializable"/> is written to and read from.
    /// </summary>
    public interface ISerializeFormatter
    {
    }
}
