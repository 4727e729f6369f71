/*
 * A remark code with its description, tied to a leave type code.
 */
namespace IxroMex.ELRANIX
{
    public class CRemark
    {
        public string leavetypecode { get; set; }
        public string remarkcode { get; set; }
        public string description { get; set; }
    }
}
