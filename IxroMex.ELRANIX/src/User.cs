using SQLite;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// The credentials typed on the login page; the password is already encrypted.
    /// </summary>
    public class User
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string username { get; set; }
        public string password { get; set; }
    }
}
