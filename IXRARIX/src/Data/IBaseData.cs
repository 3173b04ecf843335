namespace IXRARIX.Data {
    /// <summary>
    /// A named object of the project model.
    /// </summary>
    public interface IBaseData {
        string Name { get; }
    }
}
