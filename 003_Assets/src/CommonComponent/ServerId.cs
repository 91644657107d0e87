namespace CommonComponent
{
    /// <summary>
    /// Numbered from 0 in order, so inserting a member shifts the value of every later one, UNKNOW
    /// included.
    /// </summary>
    public enum ServerId
    {
        SERVER_ID_None = 0,
        SERVER_ID_Local,
        SERVER_ID_Asia,
        SERVER_ID_Australia,
        SERVER_ID_Canada,
        SERVER_ID_China,
        SERVER_ID_Europe,
        SERVER_ID_Japan,
        SERVER_ID_South_America,
        SERVER_ID_USA_East,
        SERVER_ID_USA_West,
        SERVER_ID_UNKNOW,
    }
}
