/*
 * Entity exposing a read-only integer identifier, for code that needs only Id.
 */
namespace Kit.Helpers.Extension.Entities;

public interface IInt32Id
{
    int Id { get; }
}
