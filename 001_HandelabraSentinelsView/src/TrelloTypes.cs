/*
 * Declares four plain data classes for a Trello member, card, label and attachment. Each holds
 * only public string properties such as id, name or url, with no logic.
 */
namespace Handelabra.Sentinels.View
{
    public class TrelloMember
    {
        public string id { get; set; }
        public string fullName { get; set; }
        public string username { get; set; }
    }

    public class TrelloCard
    {
        public string id { get; set; }
        public string url { get; set; }
    }

    public class TrelloLabel
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    // These classes do not include every property in the Trello response

    public class TrelloAttachment
    {
        public string id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
    }
}
