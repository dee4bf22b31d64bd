namespace Lordetro.Em2s.Configuration.Common
{
    /// <summary>
    /// Common constants
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// DataContract namespace
        /// </summary>
        public const string DataContractNamespace = "http://schemas.ondeosystems.com/configuration/1.0.0";

        /// <summary>
        /// JSON content type
        /// </summary>
        public const string JsonContentType = "application/json";
    }
}
