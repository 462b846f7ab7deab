/// <summary>
/// Four player colours, backed by int values 0 through 3 in declared order.
/// </summary>
public enum PlayerColor : int
{
    Yellow,
    Red,
    Green,
    Blue
}
