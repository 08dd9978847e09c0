namespace PTest
{
    /// <summary>
    /// Token kinds of the mailslot protocol. The first letter of the member name is the token's
    /// name byte.
    /// </summary>
    public enum SlidaTokens
    {
        A,
        I,
        M,
        N,
        S,
        T,
        U,
        X
    }
}
