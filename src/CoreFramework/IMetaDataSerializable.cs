namespace CoreFramework
{
    /// <summary>
    /// An item of game data read by a MetadataLoader; the loader sets m_id.
    /// </summary>
    public interface IMetaDataSerializable
    {
        string m_id { get; set; }

        object Serialize();

        void Deserialize(object data);
    }
}
