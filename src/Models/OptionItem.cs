namespace Talnodex.Theta.Models
{
    /// <summary>
    /// An action offered for a result row in the side drawer.
    /// </summary>
    public class OptionItem
    {
        public OptionCommand Command { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
    }
}
