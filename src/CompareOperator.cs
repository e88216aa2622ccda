/// <summary>
/// Relation a comparison checks: equal, greater or less, with or without equality.
/// </summary>
public enum CompareOperator
{
    Equal,
    Greater,
    GreaterOrEqual,
    Less,
    LessOrEqual
}
