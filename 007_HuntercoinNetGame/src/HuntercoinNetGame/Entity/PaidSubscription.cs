/*
 * Records one subscription payment: when it was made, its transaction, its length in days and its
 * fee.
 */
namespace HuntercoinNetGame.Entity
{
    using System;

    public class PaidSubscription
    {
        public DateTime paymentDate;
        public string tx;
        public short duration;
        public float fee;

        public bool IsExpired(DateTime currentDate)
        {
            return (currentDate < this.paymentDate.AddDays((double) this.duration));
        }

        /// <summary>
        /// Expiry is paymentDate plus duration days; a duration of 30 gives the moment exactly 30
        /// days after the payment.
        /// </summary>
        public DateTime PaymentExpiring
        {
            get
            {
                return this.paymentDate.AddDays((double) this.duration);
            }
        }
    }
}
