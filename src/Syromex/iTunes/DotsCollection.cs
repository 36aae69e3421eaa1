namespace Syromex.iTunes
{
    /// <summary>
    /// The child records of an IDotContainer.
    /// </summary>
    public class DotsCollection : System.Collections.ObjectModel.Collection<IDot>
    {
    }
}
