/*
 * An id-and-title record whose id and title types the caller chooses; the copy constructor takes
 * over both values.
 */
namespace Kit.Helpers.Extension.Entities
{
    public class IdTitle<TId, TTitle> : IIdTitle<TId, TTitle>
    {
        public IdTitle()
        {
        }

        public IdTitle(TId id, TTitle title) : this()
        {
            Id = id;
            Title = title;
        }

        /// <summary>
        /// A null argument throws.
        /// </summary>
        public IdTitle(IdTitle<TId, TTitle> idTitle) : this()
        {
            Id = idTitle.Id;
            Title = idTitle.Title;
        }

        public virtual TId Id { get; set; }

        public virtual TTitle Title { get; set; }
    }
}
