/*
 * SQLite row keyed by the token string, with the time it was created.
 */
using System;
using SQLite;

namespace IxroMex.ELRANIX
{
    public class Token
    {
        [PrimaryKey]
        public string token { get; set; }
        public DateTime timeCreated { get; set; }
    }
}
