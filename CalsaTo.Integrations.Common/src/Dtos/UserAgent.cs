namespace CalsaTo.Integrations.Common.Dtos
{
    /// <summary>
    /// The client an activity was made from, as the server reports it.
    /// </summary>
    public class UserAgent
    {
        public string name { get; set; }
        public string version { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(version) ? name : $"{name} {version}";
        }
    }
}
