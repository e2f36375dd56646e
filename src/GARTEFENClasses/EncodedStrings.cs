namespace TeldaLin.GARTEFENClasses
{
    /// <summary>
    /// Stands in for the lookup of the strings that the upload manager keeps hidden. It decodes
    /// nothing and holds no text: every number answers with an empty string.
    /// </summary>
    internal static class EncodedStrings
    {
        internal static string Get(int n)
        {
            return string.Empty;
        }
    }
}
