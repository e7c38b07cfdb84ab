/*
 * Base for data records: holds the id, class tag and the reference set by CacheReference, and
 * defines ordering, equality and hashing by id alone.
 */
using System;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    public class EntityRef : IComparable, IComparable<EntityRef>, IEquatable<EntityRef>
    {
        public InternedString id;

        public InternedString refClass;

        public IReference reference;

        public string typeName
        {
            get { return GetType().Name; }
        }

        public virtual int CompareTo(EntityRef another)
        {
            EntityRef these = this;

            EntityRef those = another;

            // A null argument, or a non-EntityRef passed through the object overload, yields 0, so
            // such values compare as equal.
            if (those == null)
            {
                return 0;
            }

            return these.id.CompareTo( those.id );
        }

        public virtual int CompareTo(object other)
        {
            return CompareTo(other as EntityRef);
        }

        /// <summary>
        /// Asks the reference for an override of propertyName under this id; needs CacheReference
        /// first, since reference is unset before it.
        /// </summary>
        protected T GetOverrideOrDefault<T>(string propertyName, T defaultValue)
        {
            return reference.GetOverrideOrDefault(id, propertyName, defaultValue);
        }

        /// <summary>
        /// Subclasses call the base first so that reference is set before they resolve linked ids.
        /// </summary>
        public virtual void CacheReference(IReference iReference)
        {
            reference = iReference;
        }

        public virtual void ClearCache() 
        {
        }

        public override int GetHashCode()
        {
            // Hash uses only id, matching the id comparison in Equals.
            return id.GetHashCode();
        }

        public bool Equals(EntityRef other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The typed overload compares ids only, so different subclasses with the same id are
            // equal here, while the object overload also requires identical runtime types.
            return id == other.id;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (GetType() != obj.GetType())
            {
                return false;
            }

            return Equals((EntityRef) obj);
        }
    }
}
