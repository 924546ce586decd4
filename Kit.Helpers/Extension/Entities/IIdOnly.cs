/*
 * Entity exposing only a settable identifier of any type.
 */
namespace Kit.Helpers.Extension.Entities;

public interface IIdOnly<TId>
{
    TId Id { get; set; }
}
