/*
 * Lists the subscription plans on offer, each with an id, a length in days, a fee and a payment
 * address.
 */
namespace HuntercoinNetGame.Entity
{
    using System.Collections.Generic;

    public class SubscriptionPlans
    {
        public List<SubscriptionPlan> Plans;

        public class SubscriptionPlan
        {
            public int id;
            public short days;
            public float fee;
            public string address;
        }
    }
}
