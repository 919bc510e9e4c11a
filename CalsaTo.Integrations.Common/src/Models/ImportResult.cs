namespace CalsaTo.Integrations.Common.Models
{
    /// <summary>
    /// Outcome of importing one object to the server; see ImportResultSuccess and ImportResultFailure.
    /// </summary>
    public abstract class ImportResult<T>
    {
        protected ImportResult(T importObject, bool success)
        {
            ImportObject = importObject;
            Success = success;
        }

        public T ImportObject { get; }
        public bool Success { get; }
    }
}
