namespace IXRARIX.Core.Utility
{
    /// <summary>
    /// A result or the message that says why there is none: Error is null exactly when Item holds the result.
    /// </summary>
    public sealed class Return<T>
    {
        public T Item { get; }

        public string Error { get; }

        public Return(T item)
        {
            Item = item;
        }

        public Return(string error)
        {
            Error = error;
        }

        public static implicit operator Return<T>(T item) => new Return<T>(item);

        public static implicit operator Return<T>(string error) => new Return<T>(error);
    }
}
