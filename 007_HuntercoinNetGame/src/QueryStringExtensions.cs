using System.Collections.Specialized;
using System.Globalization;

public static class QueryStringExtensions
{
    /// <summary>
    ///     Gets a parsed value from a query string, or null if the parameter is missing.
    /// </summary>
    /// <typeparam name="T">The type to convert a query string parameter to.</typeparam>
    /// <param name="collection">The name value collection.</param>
    /// <param name="parameterName">The query string parameter.</param>
    /// <returns>The parsed query string parameter value.</returns>
    public static T? GetValueOrNull<T>(this NameValueCollection collection, string parameterName)
                               where T : struct
    {
        // bail if the parameter is not in the query string
        if (collection[parameterName] == null)
        {
            return null;
        }

        // convert the value to the desired type,
        // always culture-invariant
        return (T)System.Convert.ChangeType(collection[parameterName],
                                     typeof(T),
                                     CultureInfo.InvariantCulture);
    }
}
