namespace NemoClient.ViewModel
{
    /// <summary>
    /// One entry of the CountryCodes resource, written "name,code", e.g. "中国,+86". Accounts with
    /// a phone number are written code-number, e.g. "+86-13800000000".
    /// </summary>
    public class CountryCode
    {
        public CountryCode()
        {
        }

        public CountryCode(string name, string code)
        {
            Name = name;
            Code = code;
        }

        public string Name { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// The text a country picker shows.
        /// </summary>
        public override string ToString()
        {
            return Name + " " + Code;
        }
    }
}
