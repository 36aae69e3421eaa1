namespace Syromex.IOSDatabase.Photos
{
    /// <summary>
    /// A row of Z_PRIMARYKEY: the entity number, its name, the highest Z_PK given out and the
    /// number of its parent entity.
    /// </summary>
    public class PrimaryKey
    {
        public int id;
        public string name;
        public int max;
        public int super;
    }
}
