/*
 * One-way conversion contract; the input is contravariant and the output covariant.
 */
namespace Kit.Helpers.Repository.Converter;

public interface IConverter<in TInput, out TOutput>
{
    TOutput Convert(TInput input);
}
