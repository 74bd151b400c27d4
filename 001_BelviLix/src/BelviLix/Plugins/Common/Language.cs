namespace BelviLix.Plugins.Common
{
    /// <summary>
    /// The user interface language; Value is its code, e.g. "en".
    /// </summary>
    public class Language
    {
        public string Value { get; set; }
    }
}
