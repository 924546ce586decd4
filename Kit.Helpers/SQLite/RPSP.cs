/*
 * A row of the procedures table: a stored routine's name, its parameter declaration list and its
 * SQL text.
 */
namespace Kit.Helpers;

public class RPSP
{
    public string ProcedureName { get; set; } = string.Empty;
    public string Params { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
}
