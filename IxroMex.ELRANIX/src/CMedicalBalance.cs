/*
 * Medical balance for one type and year. Entitlement, spent and balance are strings, so no sum is
 * computed or checked here.
 */
namespace IxroMex.ELRANIX
{
    public class CMedicalBalance
    {

        public string medicaltypecode { get; set; }
        public string medicaltypedesc { get; set; }
        public string zyear { get; set; }
        public string coverfor { get; set; }
        public string entitlement { get; set; }
        public string spent { get; set; }
        public string balance { get; set; }
    }
}
