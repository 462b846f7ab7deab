/*
 * Tracks one name reservation: the name, its rand value and the id of its name-new transaction are
 * fixed at construction. The first-update transaction id and the confirmation count are filled in
 * later.
 */
namespace HuntercoinNetGame.Entity
{
    public class ReservedPlayer
    {
        public ReservedPlayer(string name, string rand, string nameNewTxId)
        {
            this.Name = name;
            this.Rand = rand;
            this.NameNewTxId = nameNewTxId;
            this.NameFirstUpdateTxId = null;
            this.Confirmations = 0;
        }

        public string Name { get; private set; }

        public string Rand { get; private set; }

        public string NameNewTxId { get; private set; }

        public string NameFirstUpdateTxId { get; set; }

        public int Confirmations { get; set; }

        public bool IsReady
        {
            get
            {
                // Ready at three or more confirmations, so 2 gives false and 3 gives true.
                return (this.Confirmations >= 3);
            }
        }
    }
}
