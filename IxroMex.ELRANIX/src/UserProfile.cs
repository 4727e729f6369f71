/*
 * SQLite row of two ints. gender is the primary key, so a table holds one row per gender value.
 */
using SQLite;

namespace IxroMex.ELRANIX
{
    public class UserProfile
    {
        [PrimaryKey]
        public int gender { get; set; }
        public int stafftype { get; set; }
    }
}
