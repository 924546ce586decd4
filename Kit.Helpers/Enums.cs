/*
 * Shared enums for item change-log actions, validation message severity and grammatical word
 * gender.
 */
namespace Kit.Helpers;

public enum ItemLogTypes
{
    None = 0,
    Create = 1,
    Update = 2,
    Delete = 3
}

public enum ValidateMessageType
{
    Info = 1,
    Warning = 2,
    Error = 3
}

public enum WordGender
{
    Masculine = 1,
    Feminine = 2,
    Neuter = 3
}
