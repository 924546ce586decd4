/*
 * A basic record with an integer id and a title. Two records are equal only when both the id and
 * the title match, and the == and != operators follow the same rule. A generic factory builds an
 * "empty" placeholder of any subclass, and Clone makes a shallow copy.
 */
using System;

namespace Kit.Helpers.Extension.Entities
{
    public class IdTitle : IInt32Id, IEquatable<IdTitle>, IIdTitle<int, string>, ICloneable
    {
        public IdTitle()
        {
        }

        public IdTitle(int id, string title) : this()
        {
            Id = id;
            Title = title;
        }

        /// <summary>
        /// GetEmpty stamps these two values onto a new record to mark it as a placeholder.
        /// </summary>
        public static readonly int EmptyId = -1;
        public static readonly string EmptyTitle = "n/a";

        public virtual int Id { get; set; }

        public virtual string Title { get; set; }

        /// <summary>
        /// The new() constraint lets a subclass get a placeholder of its own type with only the
        /// base fields filled in.
        /// </summary>
        public static TEntity GetEmpty<TEntity>() where TEntity : IdTitle, new()
        {
            return new TEntity
            {
                Id = EmptyId,
                Title = EmptyTitle
            };
        }

        public static IdTitle GetEmpty() => GetEmpty<IdTitle>();

        public override bool Equals(object obj)
        {
            return
                obj == null ? false :
                ReferenceEquals(this, obj) ? true :
                !(obj is IdTitle) ? false :
                Equals((IdTitle)obj);
        }

        /// <summary>
        /// Titles are compared with ordinal string equality, and two null titles count as equal.
        /// </summary>
        public bool Equals(IdTitle other)
        {
            return
                other == null ? false :
                ReferenceEquals(this, other) ? true :
                other.Id == Id && Equals(other.Title, Title);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplication runs before XOR, and unchecked lets the product wrap on overflow;
                // for example, Id 2 with a null title gives 794.
                return Id * 397 ^ (Title != null ? Title.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// Copies Id and Title into a new plain IdTitle.
        /// </summary>
        public object Clone() => new IdTitle
        {
            Id = Id,
            Title = Title
        };

        /// <summary>
        /// The static object.Equals treats two nulls as equal and one null as unequal, then falls
        /// through to the overridden Equals.
        /// </summary>
        public static bool operator ==(IdTitle left, IdTitle right)
        {
            return Equals(left, right);
        }
        public static bool operator !=(IdTitle left, IdTitle right)
        {
            return Equals(left, right) == false;
        }
    }
}
