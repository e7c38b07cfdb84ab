/*
 * Holds a subscription's product id and expiration time as a serializable value that compares by
 * both fields, so separate instances with equal values match in comparisons and hashed
 * collections.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class SubscriptionState
    {
        public DateTime expirationTime;
        public string productId;

        public SubscriptionState()
        {
        }

        protected bool Equals(SubscriptionState other)
        {
            // Both fields must match, and two null product ids count as equal.
            return this.expirationTime.Equals(other.expirationTime)
                && string.Equals(this.productId, other.productId);
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(null, obj))
            {
                return false;
            }
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }
            // An exact type check means a subclass instance never equals a base instance.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return this.Equals((SubscriptionState)obj);
        }

        public override int GetHashCode()
        {
            // This hashes the same two fields Equals compares, with a null id contributing 0.
            return this.expirationTime.GetHashCode() * 397
                ^ (this.productId == null ? 0 : this.productId.GetHashCode());
        }

        public static bool operator ==(SubscriptionState left, SubscriptionState right)
        {
            // object.Equals handles nulls first, so two nulls compare equal and null against an
            // instance is false.
            return object.Equals(left, right);
        }

        public static bool operator !=(SubscriptionState left, SubscriptionState right)
        {
            return !object.Equals(left, right);
        }
    }
}
