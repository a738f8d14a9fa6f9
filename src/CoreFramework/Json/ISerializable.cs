namespace CoreFramework.Json
{
    /// <summary>
    /// An object that turns itself into the plain JSON values JsonWrapper reads and writes
    /// (dictionaries, lists, numbers, strings, bools) and back.
    /// </summary>
    public interface ISerializable
    {
        object Serialize();

        void Deserialize(object data);
    }
}
