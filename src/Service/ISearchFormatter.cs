namespace Welririx.Search.Service
{
    /// <summary>
    /// Interface for the search formatters to format the request data.
    /// </summary>
    public interface ISearchFormatter
    {
        /// <summary>
        /// Method used by the factory to format (convert) the given request data containing all search control data to a secondary data request flow
        /// </summary>
        void FormatControl();
    }
}
