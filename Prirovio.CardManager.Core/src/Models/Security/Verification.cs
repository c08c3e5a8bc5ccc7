namespace Prirovio.CardManager.Core.Models.Security
{
    /// <summary>
    /// The request's "verification" object. The card manager reads none of its content.
    /// </summary>
    public class Verification
    {
    }
}
