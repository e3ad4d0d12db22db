/*
 * Declares an empty class with only a parameterless constructor.
 */
using System.Security;
using Handelabra;

namespace Handelabra.Sentinels.View
{
    public class FeedbackSender
    {
        public FeedbackSender()
        {
        }
    }
}
