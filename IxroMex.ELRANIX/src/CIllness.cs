/*
 * Illness lookup entry scoped by company registration number, with a chronic flag.
 */
namespace IxroMex.ELRANIX
{
    public class CIllness
    {
        public string illnesscode { get; set; }
        public string illdescription { get; set; }
        public string companyregno { get; set; }
        public bool isChronic { get; set; }
    }
}
