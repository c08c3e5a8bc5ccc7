/*
 * Declares the string-taking delegate types for Card's action and error notifications.
 */
namespace Prirovio.CardManager.Utility
{
    public partial class Card
    {
        public delegate void ActionOccured(string actionDescription);

        public delegate void ErrorOccured(string errorDescription);    
    }
}
