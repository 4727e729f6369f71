/*
 * Relationship lookup row scoped by companyregno. Its yes/no traits are ints, not bools, and
 * maximummedicalage is a plain int with no range enforced here.
 */
namespace IxroMex.ELRANIX
{
    public class CRelationship
    {
        public string relationshipcode { get; set; }

        public string relationship { get; set; }

        public string companyregno { get; set; }

        public int isspouse { get; set; }

        public int ischild { get; set; }

        public int isdependent { get; set; }

        public int isimmediatefamily { get; set; }

        public int isparent { get; set; }

        public int maximummedicalage { get; set; }

        public int isadoptedchild { get; set; }

        public int showinrecruitment { get; set; }

        public string relationshipType { get; set; }
    }
}
