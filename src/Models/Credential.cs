namespace Talnodex.Theta.Models
{
    /// <summary>
    /// A named pair of PDF passwords, kept as JSON in Settings.Credentials.
    /// </summary>
    public class Credential
    {
        public string Name { get; set; }
        public string UserPassword { get; set; }
        public string OwnerPassword { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string FullPassword => $"User: {UserPassword}  •  Owner: {OwnerPassword}";
    }
}
