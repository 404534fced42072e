namespace net.galvevel
{
    /// <summary>
    /// Holds the row number a list button stands for. A new wrapper is made for each row, so
    /// the onClick closure captures its own row and not the loop counter.
    /// </summary>
    public class ButtonParamWrapper
    {
        public int ligne;
    }
}
