/*
 * Entity with a settable identifier and title, both of caller-chosen types.
 */
namespace Kit.Helpers.Extension.Entities;

public interface IIdTitle<TId, TTitle>
{
    TId Id { get; set; }
    TTitle Title { get; set; }
}
