/*
 * A record that holds only an id, which must be a value type; the copy constructor takes over the
 * id of another instance.
 */
namespace Kit.Helpers.Extension.Entities
{
    public class IdOnly<TId> : IIdOnly<TId> where TId : struct
    {
        public IdOnly()
        {
        }

        public IdOnly(TId id) : this()
        {
            Id = id;
        }

        public IdOnly(IdOnly<TId> idTitle) : this()
        {
            Id = idTitle.Id;
        }

        public virtual TId Id { get; set; }
    }
}
