/*
 * Character options for generated tokens: digits as decimal or hex, and letters in any, lower or
 * upper case.
 */
using Microsoft.Extensions.Configuration;

namespace Kit.Helpers;

public enum GenerateTokenDigitMode
{
    None = 0,
    Dec = 1,
    Hex = 2
}

public enum GenerateTokenAlphabetMode
{
    None = 0,
    AnyCase = 1,
    LowerCase = 2,
    UpperCase = 3
}
