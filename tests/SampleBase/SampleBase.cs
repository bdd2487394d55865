namespace SampleBase
{
    /// <summary>
    /// Base type of an add-in in the sample add-in library.
    /// </summary>
    public class BaseControl
    {
    }
}
